using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Obnevio.Workflow.Activities.Geolocation
{
    public enum GeographyType
    {
        Point
    }

    public enum GeographySubtype
    {
        Default
    }

    /// <summary>A shape and its coordinates: for a point, longitude then latitude.</summary>
    public class GeographyData
    {
        public GeographyData(GeographyType type, GeographySubtype subtype, IList<double> coordinates)
        {
            Type = type;
            Subtype = subtype;
            Coordinates = new List<double>(coordinates);
        }

        public GeographyType Type { get; private set; }

        public GeographySubtype Subtype { get; private set; }

        public List<double> Coordinates { get; private set; }
    }

    /// <summary>
    /// An entry's location as GeoJSON text ({"type":"Point","coordinates":[longitude,latitude]}),
    /// the form the activity's custom location is written in.
    /// </summary>
    public class Geography
    {
        public Geography()
        {
        }

        public Geography(GeographyData data)
        {
            Type = data.Type.ToString();
            Coordinates = data.Coordinates;
        }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("coordinates")]
        public List<double> Coordinates { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public static class GeographyUtils
    {
        private const uint EwkbPoint = 1, EwkbHasSrid = 0x20000000;
        private const int Wgs84 = 4326;

        /// <summary>
        /// The location as extended well-known binary, as the repository stores it: little-endian,
        /// with the WGS 84 reference system; only points are known.
        /// </summary>
        public static byte[] GetEWKBFromGeography(Geography geography)
        {
            GeographyType type = (GeographyType)Enum.Parse(typeof(GeographyType), geography.Type, true);
            if (type != GeographyType.Point || geography.Coordinates == null || geography.Coordinates.Count != 2)
                throw new ArgumentException("A point needs a longitude and a latitude.", "geography");
            using (MemoryStream stream = new MemoryStream())
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                writer.Write((byte)1);
                writer.Write(EwkbPoint | EwkbHasSrid);
                writer.Write(Wgs84);
                writer.Write(geography.Coordinates[0]);
                writer.Write(geography.Coordinates[1]);
                writer.Flush();
                return stream.ToArray();
            }
        }
    }
}
