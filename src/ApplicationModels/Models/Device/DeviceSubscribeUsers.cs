/*
 * Paged list of UserBean entries subscribed to a device, with a count.
 */
namespace ApplicationModels.Models.Device
{
    using System.Collections.Generic;

    public class DeviceSubscribeUsersResponse
    {
        public int count { get; set; }

        public ICollection<UserBean> list { get; set; }
    }
}
