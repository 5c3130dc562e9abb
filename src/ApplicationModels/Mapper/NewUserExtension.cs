/*
 * Maps a registration form into two shapes. One is the email sign-up request, which adds the
 * company id, the current language code and a numeric client source. The other is the UserDto kept
 * in storage.
 */
using ApplicationModels.Models.UserAuth;
using ApplicationModels.StorageDto;

namespace ApplicationModels.Mapper
{
    public static class NewUserExtension
    {
        public static EmailRegisterRequest ToRequest(this RegistrationDto user, string corpId)
        {
            var source = XLinkHttpModels.XLinkRestfulEnum.UserSource.OTHER;
            // Platform is compared with the enum member names by exact, case-sensitive string
            // equality, so "ANDROID" matches but "Android" stays OTHER.
            if (user.Platform == XLinkHttpModels.XLinkRestfulEnum.UserSource.ANDROID.ToString())
                source = XLinkHttpModels.XLinkRestfulEnum.UserSource.ANDROID;
            else if (user.Platform == XLinkHttpModels.XLinkRestfulEnum.UserSource.IOS.ToString())
                source = XLinkHttpModels.XLinkRestfulEnum.UserSource.IOS;
            return new EmailRegisterRequest
            {
                corpId = corpId,
                localLang = Helpers.LanguageCodeHelper.GetXlinkLocalLangCode(),
                email = user.Email,
                nickname = user.Name,
                password = user.Password,
                source = (int)source
            };
        }

        /// <summary>
        /// Copies only the profile and address fields; the password and platform are not part of
        /// the stored record.
        /// </summary>
        public static UserDto ToStore(this RegistrationDto user)
        {
            return new UserDto()
            {
                Country = user.Country,
                Email = user.Email,
                Name = user.Name,
                PhoneNumber = user.PhoneNumber,
                State = user.State,
                Street = user.Street,
                TosAccepted = user.ToSAccepted,
                Zip = user.Zip
            };
        }
    }
}
