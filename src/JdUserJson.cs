/*
 * Describes the JSON shape read into JdUser: an integer Code and a string Msg at the root, and a
 * Content2 that nests a JrUser2, a UnionBankInfo2 and a User2 beside three loosely typed slots.
 * Newtonsoft.Json fills the classes from the root down, so callers reach account data through
 * JdUser.Content and must allow each nested reference to be null when its key is missing or null.
 * Fields typed object keep whatever JSON token arrives. Fields typed bool or int default to false
 * or 0 when absent, and deserialization throws when the JSON holds null for them.
 */
using System;
using Newtonsoft.Json;

namespace SYDARIX
{
    public class JdUserJson
    {
        public JdUserJson() { }

        /// <summary>
        /// Only Auth is a value type here. BankList and CardType are object, so a JSON array or
        /// object in them comes back as a JToken (JArray or JObject) rather than a typed list.
        /// </summary>
        public class JrUser2
        {
            [JsonProperty("auth")]
            public bool Auth { get; set; }

            [JsonProperty("bankList")]
            public object BankList { get; set; }

            [JsonProperty("cardType")]
            public object CardType { get; set; }

            [JsonProperty("credentialsNo")]
            public string CredentialsNo { get; set; }

            [JsonProperty("mobile")]
            public string Mobile { get; set; }

            [JsonProperty("name")]
            public string Name { get; set; }

            [JsonProperty("pin")]
            public string Pin { get; set; }
        }

        /// <summary>
        /// Every field is a string except CreateTime, Pk, Status, UnionId and UpdateTime, which are
        /// object. Their runtime type depends on the token: an integer arrives boxed as long, text
        /// as string, and nested structures as JToken.
        /// </summary>
        public class UnionBankInfo2
        {
            [JsonProperty("accountNumber")]
            public string AccountNumber { get; set; }

            [JsonProperty("bankAddress")]
            public string BankAddress { get; set; }

            [JsonProperty("bankName")]
            public string BankName { get; set; }

            [JsonProperty("bankNo")]
            public string BankNo { get; set; }

            [JsonProperty("banks")]
            public string Banks { get; set; }

            [JsonProperty("cardNo")]
            public string CardNo { get; set; }

            [JsonProperty("cityNo")]
            public string CityNo { get; set; }

            [JsonProperty("citys")]
            public string Citys { get; set; }

            [JsonProperty("cnapsNo")]
            public string CnapsNo { get; set; }

            /// <summary>
            /// Under Newtonsoft's default DateParseHandling, a date-like string in this object slot
            /// is read as a DateTime, not a string, so code that casts it must check the type
            /// first.
            /// </summary>
            [JsonProperty("createTime")]
            public object CreateTime { get; set; }

            [JsonProperty("customerId")]
            public string CustomerId { get; set; }

            [JsonProperty("email")]
            public string Email { get; set; }

            [JsonProperty("firstAccountId")]
            public string FirstAccountId { get; set; }

            [JsonProperty("mobile")]
            public string Mobile { get; set; }

            [JsonProperty("opBankAddr")]
            public string OpBankAddr { get; set; }

            [JsonProperty("opBankName")]
            public string OpBankName { get; set; }

            [JsonProperty("ownerId")]
            public string OwnerId { get; set; }

            [JsonProperty("ownerName")]
            public string OwnerName { get; set; }

            [JsonProperty("pin")]
            public string Pin { get; set; }

            [JsonProperty("pk")]
            public object Pk { get; set; }

            [JsonProperty("provinceNo")]
            public string ProvinceNo { get; set; }

            [JsonProperty("provinces")]
            public string Provinces { get; set; }

            [JsonProperty("regNo")]
            public string RegNo { get; set; }

            [JsonProperty("status")]
            public object Status { get; set; }

            [JsonProperty("unionId")]
            public object UnionId { get; set; }

            [JsonProperty("updateTime")]
            public object UpdateTime { get; set; }

            [JsonProperty("userBank")]
            public string UserBank { get; set; }
        }

        /// <summary>
        /// Bill and IsBill are bool, and IsThirdParty, Pk and QualificationStatus are int; the rest
        /// are string or object. The int fields throw on a JSON null or on a number beyond Int32
        /// range, while the object fields accept any token.
        /// </summary>
        public class User2
        {
            [JsonProperty("address")]
            public string Address { get; set; }

            [JsonProperty("agreement")]
            public object Agreement { get; set; }

            [JsonProperty("appAgreement")]
            public object AppAgreement { get; set; }

            [JsonProperty("auditMsg")]
            public string AuditMsg { get; set; }

            /// <summary>
            /// Bill and IsBill map the distinct keys bill and isBill and are filled independently;
            /// nothing here keeps them in agreement.
            /// </summary>
            [JsonProperty("bill")]
            public bool Bill { get; set; }

            [JsonProperty("campanyLicenseCode")]
            public string CampanyLicenseCode { get; set; }

            [JsonProperty("campanyName")]
            public string CampanyName { get; set; }

            [JsonProperty("cpcAgreement")]
            public object CpcAgreement { get; set; }

            [JsonProperty("createTime")]
            public object CreateTime { get; set; }

            [JsonProperty("factName")]
            public string FactName { get; set; }

            [JsonProperty("firstAuthCode")]
            public string FirstAuthCode { get; set; }

            [JsonProperty("isBill")]
            public bool IsBill { get; set; }

            [JsonProperty("isThirdParty")]
            public int IsThirdParty { get; set; }

            [JsonProperty("jlxUnionId")]
            public object JlxUnionId { get; set; }

            [JsonProperty("jxjLevel")]
            public object JxjLevel { get; set; }

            [JsonProperty("jxjUnionId")]
            public object JxjUnionId { get; set; }

            [JsonProperty("level")]
            public string Level { get; set; }

            [JsonProperty("motherAuth")]
            public object MotherAuth { get; set; }

            [JsonProperty("motherFlag")]
            public object MotherFlag { get; set; }

            [JsonProperty("oldUnionId")]
            public object OldUnionId { get; set; }

            [JsonProperty("otherFeeStatus")]
            public object OtherFeeStatus { get; set; }

            [JsonProperty("paymentType")]
            public object PaymentType { get; set; }

            [JsonProperty("phoneChecked")]
            public object PhoneChecked { get; set; }

            [JsonProperty("phoneCode")]
            public string PhoneCode { get; set; }

            [JsonProperty("pin")]
            public string Pin { get; set; }

            /// <summary>
            /// Unlike UnionBankInfo2.Pk, which is object, this Pk is int, so a null or non-integer
            /// token here fails the whole deserialization.
            /// </summary>
            [JsonProperty("pk")]
            public int Pk { get; set; }

            [JsonProperty("qualificationStatus")]
            public int QualificationStatus { get; set; }

            [JsonProperty("secondAuthCode")]
            public string SecondAuthCode { get; set; }

            [JsonProperty("sonAuth")]
            public object SonAuth { get; set; }

            [JsonProperty("sourceId")]
            public object SourceId { get; set; }

            [JsonProperty("ssp")]
            public object Ssp { get; set; }

            [JsonProperty("status")]
            public object Status { get; set; }

            [JsonProperty("type")]
            public string Type { get; set; }

            [JsonProperty("unionMasterType")]
            public object UnionMasterType { get; set; }

            [JsonProperty("updateTime")]
            public object UpdateTime { get; set; }

            [JsonProperty("userType")]
            public object UserType { get; set; }

            [JsonProperty("verifyTime")]
            public object VerifyTime { get; set; }

            [JsonProperty("welcomeFlag")]
            public object WelcomeFlag { get; set; }
        }

        /// <summary>
        /// Remind, UnionEbsInfo and UnionUserQualifications stay object, so any array or object
        /// sent for them is kept as an untyped JToken for the caller to inspect.
        /// </summary>
        public class Content2
        {
            [JsonProperty("jrUser")]
            public JrUser2 JrUser { get; set; }

            [JsonProperty("remind")]
            public object Remind { get; set; }

            [JsonProperty("unionBankInfo")]
            public UnionBankInfo2 UnionBankInfo { get; set; }

            [JsonProperty("unionEbsInfo")]
            public object UnionEbsInfo { get; set; }

            [JsonProperty("unionUserQualifications")]
            public object UnionUserQualifications { get; set; }

            [JsonProperty("user")]
            public User2 User { get; set; }
        }

        /// <summary>
        /// This is the root type to pass to JsonConvert.DeserializeObject. Code is int, so a
        /// missing code key yields 0, which a caller cannot tell apart from an explicit 0.
        /// </summary>
        public class JdUser
        {
            [JsonProperty("code")]
            public int Code { get; set; }

            [JsonProperty("content")]
            public Content2 Content { get; set; }

            [JsonProperty("msg")]
            public string Msg { get; set; }
        }
    }
}
