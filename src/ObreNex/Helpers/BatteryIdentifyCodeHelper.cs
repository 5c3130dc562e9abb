/*
 * Keeps a static, process-wide map from a long identification code to its IdentifyCode record.
 * SetIdentifyCodeDic fills the map and GetShortIcFromLongIc reads the shortened code from it,
 * returning null for codes it has never seen.
 */
using ApplicationModels.Models.Device_BLE;
using ApplicationModels.Models.Http;
using System.Collections.Generic;

namespace ObreNex.Helpers
{
    public class BatteryIdentifyCodeHelper
    {
        private static Dictionary<string, IdentifyCode> IdentifyCodeDic = new Dictionary<string, IdentifyCode>();
        public static string modify_date;

        public static void SetIdentifyCodeDic(List<IdentifyCode> list)
        {
            foreach (IdentifyCode bic in list)
            {
                // The indexer assignment is used instead of Add, so a repeated code overwrites the
                // earlier entry instead of throwing, and entries missing from the new list stay in
                // the map.
                IdentifyCodeDic[bic.identificationCode] = bic;
            }
        }

        public static string GetShortIcFromLongIc(string identificationCode)
        {
            if (IdentifyCodeDic.TryGetValue(identificationCode, out IdentifyCode ic))
            {
                return  ic.shortenIc;
            }
            return null;
        }

    }
}
