/*
 * Profile update body with nickname, remark, tags, avatar, location, gender and age; gender and
 * age are plain ints, so by default an unset value is sent as 0.
 */
using System.Collections.Generic;

namespace ApplicationModels.Models.User
{
    public class UserRequest
    {
        public string nickname { get; set; }
        public string remark { get; set; }
        public List<string> tags { get; set; }
        public string avatar { get; set; }
        public string country { get; set; }
        public string province { get; set; }
        public string city { get; set; }
        public int gender { get; set; }
        public int age { get; set; }
    }
}
