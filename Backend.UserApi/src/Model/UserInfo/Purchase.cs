/*
 * Describes one purchase entry read by data-contract serialization, and Subscriber.Purchases holds
 * a list of these.
 */
using Newtonsoft.Json;
using System;
using System.Runtime.Serialization;

namespace Backend.UserApi.Model.UserInfo
{
    [DataContract]
    public class Purchase
    {
        /// <summary>
        /// Идентификатор тарифа
        /// </summary>
        [DataMember(Name = "id")]
        public string Id { get; set; }

        /// <summary>
        /// Тип тарифа
        /// </summary>
        [DataMember(Name = "type")]
        public string Type { get; set; }

        /// <summary>
        /// Kept as the raw string from "check_time", since no date parsing happens here; a caller
        /// that needs a time value must parse it.
        /// </summary>
        [DataMember(Name = "check_time")]
        public string CheckTime { get; set; }

        /// <summary>
        /// Активный тариф
        /// </summary>
        [DataMember(Name = "active_purchase")]
        public bool ActivePurchase { get; set; }
    }
}
