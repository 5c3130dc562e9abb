/*
 * Plain storage objects for consent flags, per-environment settings, registration input and a
 * user's profile. EnvironmentDto holds product, company and app identifiers plus API base
 * addresses, and names five environments through string constants whose values equal their names.
 * RegistrationDto and UserDto share most address and contact fields, but only UserDto has a
 * separate PhoneZone and a numeric UserId, and their corporation id and terms flag differ in
 * letter case.
 */
using System;

namespace ApplicationModels.StorageDto
{
    public class ConsentDto
    {
        public bool MarketingAndOffers { set; get; }
        public bool DeviceImprovement { set; get; }
        public bool ConsentAgreement { set; get; }
    }
    public class EnvironmentDto
    {
        public string ProductIdRoboticLawnMower1 { set; get; }

        public string ProductIdBluetooth { set; get; }

        public string ProductSecretKey { set; get; }
        public string CompanyId { set; get; }
        public string AppIdAndroid { set; get; }
        public string AppIdiOS { set; get; }
        public int PrivacyAppId { set; get; }
        public string BaseAddressApiServer { set; get; }

        public string BaseBatteryToolsAddressApiServer { set; get; }

        /// <summary>
        /// This property has no setter and returns BaseAddressApiServer, so it always mirrors that
        /// address and deserialization cannot assign it separately.
        /// </summary>
        public string BaseAddressApiServerLayer2 { get => this.BaseAddressApiServer; }

        /// <summary>
        /// These constants are static, so they are not part of an instance's stored data.
        /// </summary>
        public const string Dev1 = "Dev1";
        public const string Dev2 = "Dev2";
        public const string Pilot = "Pilot";
        public const string Staging = "Staging";
        public const string Main = "Main";
    }
    public class RegistrationDto
    {
        public string Email { set; get; }
        public string Name { set; get; }
        public string Password { set; get; }
        public string PhoneNumber { set; get; }
        public string Street { set; get; }
        public string Street2 { set; get; }
        public string Zip { set; get; }
        public string State { set; get; }
        public string Country { set; get; }
        public bool ToSAccepted { set; get; }
        public string Platform { set; get; }
        public string City { set; get; }
        public string CountryCode { set; get; }
        public string corpId { set; get; }
    }
    public class UserDto
    {
        public string Email { set; get; }
        public string Name { set; get; }
        public string Password { set; get; }
        public string PhoneZone { set; get; }
        public string PhoneNumber { set; get; }
        public string Street { set; get; }
        public string Street2 { set; get; }
        public string Zip { set; get; }
        public string State { set; get; }
        public string Country { set; get; }
        public string CorpId { set; get; }
        public Int32 UserId { set; get; }

        public bool TosAccepted { set; get; }

        public string City { set; get; }
    }
}
