/*
 * Holds one batch of sensor measurements for DataContract serialization. Every field is a data
 * member: creation time, measurement interval, minimum and maximum values, the measured quantity,
 * and a list of time-stamped integer readings.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PelmeRia
{
    [DataContract]
    public class PelmeRiaSensorData
    {
        [DataMember]
        public DateTime DateCreated;
        [DataMember]
        public int MeasurementInterval;
        [DataMember]
        public int MinValue;
        [DataMember]
        public int MaxValue;
        [DataMember]
        public MeasuringQuantities TableName;
        /// <summary>
        /// Each pair holds a reading's timestamp and its integer value.
        /// </summary>
        [DataMember]
        public List<KeyValuePair<DateTime, int>> Measurements;

        public PelmeRiaSensorData()
        {
            // Starts at the Unix epoch in UTC. DataContractSerializer does not run constructors,
            // so data missing these members leaves DateCreated at DateTime.MinValue and
            // Measurements null.
            DateCreated = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            Measurements = new List<KeyValuePair<DateTime, int>>();
        }
    }
}
