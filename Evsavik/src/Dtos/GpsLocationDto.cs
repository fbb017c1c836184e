/*
 * Location reading for a user, holding coordinates, address, post code, Wi-Fi network name and
 * update time.
 */
using System;

namespace Evsavik.Dtos
{
    public class GpsLocationDto
    {
        public string Address { get; set; }

        public int Id { get; set; }

        /// <summary>
        /// Latitude and Longitude are non-nullable decimals, so unset coordinates read as 0, 0.
        /// </summary>
        public decimal Latitude { get; set; }

        public DateTime LocationUpdatedTime { get; set; }

        public decimal Longitude { get; set; }

        public string PostCode { get; set; }

        public int? TypeId { get; set; }

        public int UserId { get; set; }

        public string WifiSSID { get; set; }
    }
}
