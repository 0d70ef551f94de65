/*
 * Turns the designer's geolocation settings into task options for one repository entry at run
 * time. GetTaskOptions takes a copy of the configured options and resolves tokens in the location
 * text. For an Assign action it then builds point data from a latitude and a longitude, or takes
 * the custom text as it is, and stores the result in GeoData for GeolocationTaskModule. Point
 * coordinates go through ParseGeoCoordinate and a range check. Any failure tracks a warning and
 * returns null instead of options.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Workflow.ComponentModel;

using Obnevio.Workflow.Activities.Proxies;
using Obnevio.ComponentModel;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.Geolocation
{
    public class GeolocationActivity : SingleEntryTaskObnevioActivityBase
    {
        static GeolocationActivity() { }

        /// <summary>
        /// Typed view over OptionsBase. The getter casts, so OptionsBase must hold a
        /// GeolocationOptions or the cast throws.
        /// </summary>
        public GeolocationOptions Options
        {
            get { return (GeolocationOptions)this.OptionsBase; }
            set { this.OptionsBase = value; }
        }

        /// <summary>
        /// Pulls one decimal number out of loose text. Whitespace is dropped and one leading sign
        /// is kept, with a plus sign dropped. Non-digits before the first digit are skipped, the
        /// first non-digit after a digit becomes the decimal point, and the next non-digit ends the
        /// scan. For example "  -12,5 N" becomes "-12.5" and so -12.5, and "N 45.1" gives 45.1. A
        /// sign after a digit throws, as in "12-3", and so does a second sign, as in "--5".
        /// </summary>
        private double ParseGeoCoordinate(string number)
        {
            Boolean signed = false;
            Boolean seenDigit = false;
            Boolean seenPoint = false;
            StringBuilder s = new StringBuilder();

            foreach (Char ch in number)
            {
                if (Char.IsWhiteSpace(ch))
                    continue;

                if (ch == '+' || ch == '-')
                {
                    if (signed == false && seenDigit == false)
                    {
                        signed = true;
                        if (ch == '-')
                            s.Append('-');
                        continue;
                    }
                    throw new ArgumentException("Malformed coordinates.");
                }

                if (Char.IsDigit(ch))
                {
                    seenDigit = true;
                    s.Append(ch);
                    continue;
                }

                // Letters or symbols ahead of the number, such as a hemisphere prefix, are
                // ignored.
                if (!seenDigit)
                    continue;

                // Any separator, not only '.', is rewritten as '.' so that the invariant-culture
                // parse below reads it. For example "12,5" becomes "12.5".
                if (!seenPoint)
                {
                    s.Append('.');
                    seenPoint = true;
                    continue;
                }
                
                // A second separator ends the number, so "12.34.56" stops at "12.34".
                if (seenDigit && seenPoint)
                    break;
                
            }

            // Reached for empty, whitespace-only or letters-only text. GetTaskOptions turns this
            // ArgumentException into a warning.
            if (seenDigit == false)
            {
                throw new ArgumentException("Malformed coordinates.");
            }

            double result;
            // TryParse has the side effect of setting result to 0. Even if s is not a number.
            double.TryParse(s.ToString(), System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out result);
            return result;
        }

        /// <summary>
        /// Builds the GeolocationTaskOptions handed to the task module. The entry is checked
        /// against the profile's repository before any token is resolved. The configured options go
        /// through Clone, and resolved values are written into the object it returns.
        /// </summary>
        protected override Obnevio.Workflow.ComponentModel.IObnevioTaskOptions GetTaskOptions(ActivityExecutionContext context)
        {
            ITokenService tokenService;
            GeolocationTaskOptions options = new GeolocationTaskOptions();

            EntryInformation82 sourceEntry = this.GetEntryInformation(context);
            options.Entry = this.ConvertEntryInformationToTaskEntry(sourceEntry);
            options.Options = this.Options.Clone() as GeolocationOptions;

            options.Profile = this.GetProfile(context);
            ActivityUtils.VerifyEntry(sourceEntry, options.Profile.Profile.Repository, context);
            tokenService = ActivityUtils.GetTokenService(context);

            // InputMode is already verified by the UI

            GeographyOptions geoSettings = options.Options.GeoOptions;

            // GeoText is resolved for every action, though the task module reads it only for
            // Assign.
            string tokenizedGeoText = tokenService.ResolveTokens(this, geoSettings.GeoText);
            geoSettings.GeoText = tokenizedGeoText;

            // For any other action GeoData is left as configured, and the task module then clears
            // both the data and the text.
            if (geoSettings.Action == ActivityAction.Assign)
            {
                if (geoSettings.InputMode == InputMode.Point)
                {
                    geoSettings.PointLongitude = tokenService.ResolveTokens(this, geoSettings.PointLongitude);
                    geoSettings.PointLatitude = tokenService.ResolveTokens(this, geoSettings.PointLatitude);

                    // Both values empty after token resolution means no point. GeoData becomes
                    // empty, and the task module then either keeps or removes the stored
                    // geography, depending on IgnoreEmptyInput.
                    if (geoSettings.PointLongitude == String.Empty && geoSettings.PointLatitude == String.Empty)
                    {
                        geoSettings.GeoData = String.Empty;
                    }
                    else
                    {
                        // Only one empty coordinate is an error. It is tracked as a warning, and
                        // returning null ends the method without options.
                        if (geoSettings.PointLongitude == String.Empty)
                        {
                            TrackWarning(Obnevio.Workflow.WER.NewArgumentException(Obnevio.Workflow.WFErr.LongitudeCannotBeEmpty, Obnevio.Workflow.Resources.GeolocationExceptionArgumentLongitude));
                            return null;
                        }

                        if (geoSettings.PointLatitude == String.Empty)
                        {
                            TrackWarning(Obnevio.Workflow.WER.NewArgumentException(Obnevio.Workflow.WFErr.LatitudeCannotBeEmpty, Obnevio.Workflow.Resources.GeolocationExceptionArgumentLatitude));
                            return null;
                        }

                        List<double> lonLat = new List<double>();
                        double latitude = 0.0;
                        double longitude = 0.0;

                        try
                        {
                            latitude = this.ParseGeoCoordinate(geoSettings.PointLatitude);
                        }
                        catch (ArgumentException)
                        {
                            TrackWarning(Obnevio.Workflow.WER.NewArgumentException(Obnevio.Workflow.WFErr.GeoCoordinateNotValid,
                                Obnevio.Workflow.Resources.GeolocationExceptionArgumentLatitude,
                                geoSettings.PointLatitude));
                            return null;
                        }

                        try
                        {
                            longitude = this.ParseGeoCoordinate(geoSettings.PointLongitude);
                        }
                        catch (ArgumentException)
                        {
                            TrackWarning(Obnevio.Workflow.WER.NewArgumentException(Obnevio.Workflow.WFErr.GeoCoordinateNotValid,
                                Obnevio.Workflow.Resources.GeolocationExceptionArgumentLongitude,
                                geoSettings.PointLongitude));
                            return null;
                        }
                        
                        // The bounds are inclusive: latitude 90 passes, while 90.5 tracks an
                        // out-of-range warning.
                        if (!(-90.0 <= latitude && latitude <= 90.0))
                        {
                            TrackWarning(Obnevio.Workflow.WER.NewArgumentException(Obnevio.Workflow.WFErr.GeoCoordinateOutOfRange,
                                Obnevio.Workflow.Resources.GeolocationExceptionArgumentLatitude,
                                latitude));
                            return null;
                        }

                        if (!(-180.0 <= longitude && longitude <= 180.0))
                        {
                            TrackWarning(Obnevio.Workflow.WER.NewArgumentException(Obnevio.Workflow.WFErr.GeoCoordinateOutOfRange,
                                Obnevio.Workflow.Resources.GeolocationExceptionArgumentLongitude,
                                longitude));
                            return null;
                        }

                        // Longitude is added before latitude, so a point at latitude 47.6 and
                        // longitude -122.3 is stored as [-122.3, 47.6].
                        lonLat.Add(longitude);
                        lonLat.Add(latitude);

                        GeographyData geoData = new GeographyData(GeographyType.Point, GeographySubtype.Default, lonLat);
                        Geography geography = new Geography(geoData);
                        // GeolocationTaskModule deserializes this string form of Geography with
                        // JsonConvert, so GeoData must stay JSON that reads back into Geography.
                        geoSettings.GeoData = geography.ToString();
                    }
                }
                else
                {
                    // Custom text is passed on unchecked after token resolution. It must be JSON
                    // that the task module can deserialize into Geography.
                    geoSettings.Custom = tokenService.ResolveTokens(this, geoSettings.Custom);
                    geoSettings.GeoData = geoSettings.Custom;
                }
            }

            return options;
        }

        protected override void ProcessResults(ActivityExecutionContext executionContext, TaskResults results)
        {
            IList<object> successWithResults = results.ResultObjects;
        }
    }
}
