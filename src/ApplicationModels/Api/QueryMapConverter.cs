using Refit;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace ApplicationModels.Api
{
    /// <summary>
    /// Writes a query map (DeviceApi.getUserSubscribeDevices) as one key=value pair per entry.
    /// </summary>
    public class QueryMapConverter : IQueryConverter<IDictionary<string, object>>
    {
        public void Flatten(IDictionary<string, object> value, string keyPrefix, ref GeneratedQueryStringBuilder builder, RefitSettings settings)
        {
            foreach (var pair in value)
            {
                // InvariantCulture keeps 1.5 as "1.5" under any device culture; a null value
                // becomes an empty string.
                builder.Add(keyPrefix + pair.Key, Convert.ToString(pair.Value, CultureInfo.InvariantCulture), false);
            }
        }
    }
}
