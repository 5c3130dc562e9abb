/*
 * Holds a parameter id and a payload as strings. ToString prefixes them with the current time at
 * the moment of the call, for example "<now> :>id:payload".
 */
using System;

namespace ObreNex.ViewModels.ViewDTO
{
    public class CommandItem
    {
        public CommandItem(string paramIdValue, string payloadValue)
        {
            ParamIdValue = paramIdValue;
            PayloadValue = payloadValue;
        }

        public string ParamIdValue { get; set; }
        public string PayloadValue { get; set; }

        public override string ToString()
        {
            return string.Format("{0} :>{1}:{2}", DateTime.Now, ParamIdValue,PayloadValue);
        }
    }
}
