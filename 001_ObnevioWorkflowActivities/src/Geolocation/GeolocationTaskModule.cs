/*
 * Runs at task time to write the geolocation settings into one repository entry. OnExecute opens
 * the entry by the ID in the options, but goes on only for a document or a folder. It then opens a
 * connection from the profile and reads the entry's stored geography. It changes that geography
 * according to the action, the IgnoreEmptyInput flag and which inputs are empty, and writes it
 * back. UpdateGeoEntry applies one operation to the geography data and one to the text, and other
 * kinds of entry are left untouched without an error.
 */
using System;
using System.Collections.Generic;
using System.Workflow.ComponentModel;
using System.Resources;
using Obnevio.Connection.Lfso;
using Obnevio.RepositoryAccess;
using Obnevio.Workflow.ComponentModel;
using Obnevio.ComponentModel;

namespace Obnevio.Workflow.Activities.Geolocation
{
    public class GeolocationTaskModule : ObnevioTaskModuleImpl<GeolocationTaskOptions>
    {
        /// <summary>
        /// Operation applied to one field by UpdateGeoEntry: keep the stored value, replace it, or
        /// clear it.
        /// </summary>
        private enum GeoOp
        {
            Noop,
            Update,
            Remove
        }
        protected override void OnExecute(List<object> results)
        {
            // The using blocks dispose of the entry and the connection once the geography is
            // written.
            using (ILFEntry entry = this.GetEntryById(this.Options.Entry.Id, true))
            {
                if (entry is ILFDocument || entry is ILFFolder)
                {
                    Obnevio.Connection.ConnectionInfo connectionInfo = this.Options.Profile.Profile.ToConnectionInfo();
                    // The session is the repository access library's: the COM library's default is raised to it, as
                    // Find Entry raises its connection.
                    Obnevio.Connection.LfsoVersion version = Obnevio.Connection.ConnectionInfo.DefaultLFSOVersion;
                    // A default of Lfso90 is raised to RepositoryAccess104. Any other default is
                    // used as it is.
                    using (LFConnection connection = LFConnection.OpenConnection(connectionInfo, version == Obnevio.Connection.LfsoVersion.Lfso90 ? Obnevio.Connection.LfsoVersion.RepositoryAccess104 : version))
                    {
                        // The session is reached by unwrapping the connection's inner LFObject and
                        // casting its backing object. These casts throw if the objects are of
                        // other types.
                        Session lfE80Session = (Session)((LFObject)((LFObject)connection).Connection).BackingObject;

                        // The existing geography is read first, so a Noop keeps the current value
                        // when the whole object is written back.
                        Obnevio.RepositoryAccess.EntryGeography geoEntry = Obnevio.RepositoryAccess.Entry.GetGeographyData(Options.Entry.Id, lfE80Session);

                        if (Options.Options.GeoOptions.Action == ActivityAction.Assign)
                        {
                            GeographyOptions geo = Options.Options.GeoOptions;
                            string geoData = geo.GeoData;
                            string geoText = geo.GeoText;
                            bool ignoreEmptyInput = geo.IgnoreEmptyInput;

                            // Null and empty text count alike.
                            bool geoDataIsEmpty = geoData == null || geoData == String.Empty;
                            bool geoTextIsEmpty = geoText == null || geoText == String.Empty;

                            // With IgnoreEmptyInput, empty data leaves both fields unchanged.
                            // Otherwise the data is updated, and the text is updated only if it is
                            // non-empty. Without the flag, empty data clears both fields even when
                            // text is given, and empty text alone clears only the text. For
                            // example, IgnoreEmptyInput false, empty data and the text "Dock 3"
                            // take the Remove, Remove branch.
                            if (ignoreEmptyInput == true && geoDataIsEmpty == true && geoTextIsEmpty == true)
                            {
                                UpdateGeoEntry(geoData, geoText, GeoOp.Noop, GeoOp.Noop, geoEntry);
                            }
                            else if (ignoreEmptyInput == true && geoDataIsEmpty == true && geoTextIsEmpty == false)
                            {
                                UpdateGeoEntry(geoData, geoText, GeoOp.Noop, GeoOp.Noop, geoEntry);
                            }
                            else if (ignoreEmptyInput == true && geoDataIsEmpty == false && geoTextIsEmpty == true)
                            {
                                UpdateGeoEntry(geoData, geoText, GeoOp.Update, GeoOp.Noop, geoEntry);
                            }
                            else if (ignoreEmptyInput == true && geoDataIsEmpty == false && geoTextIsEmpty == false)
                            {
                                UpdateGeoEntry(geoData, geoText, GeoOp.Update, GeoOp.Update, geoEntry);
                            }
                            else if (ignoreEmptyInput == false && geoDataIsEmpty == true && geoTextIsEmpty == true)
                            {
                                UpdateGeoEntry(geoData, geoText, GeoOp.Remove, GeoOp.Remove, geoEntry);
                            }
                            else if (ignoreEmptyInput == false && geoDataIsEmpty == true && geoTextIsEmpty == false)
                            {
                                UpdateGeoEntry(geoData, geoText, GeoOp.Remove, GeoOp.Remove, geoEntry);
                            }
                            else if (ignoreEmptyInput == false && geoDataIsEmpty == false && geoTextIsEmpty == true)
                            {
                                UpdateGeoEntry(geoData, geoText, GeoOp.Update, GeoOp.Remove, geoEntry);
                            }
                            else if (ignoreEmptyInput == false && geoDataIsEmpty == false && geoTextIsEmpty == false)
                            {
                                UpdateGeoEntry(geoData, geoText, GeoOp.Update, GeoOp.Update, geoEntry);
                            }
                        }
                        else
                        {
                            // Any action other than Assign clears both fields.
                            UpdateGeoEntry(null, null, GeoOp.Remove, GeoOp.Remove, geoEntry);
                        }

                        // The geography is written back on every path, even when both operations
                        // are Noop.
                        Obnevio.RepositoryAccess.Entry.SetGeographyData(Options.Entry.Id, geoEntry, lfE80Session);
                    }
                }
            }
        }

        /// <summary>
        /// geoData is read only for Update, and the callers choose Update only when it is
        /// non-empty. It must be JSON that deserializes into Geography, which GeographyUtils then
        /// turns into EWKB bytes. Malformed JSON makes JsonConvert throw, so SetGeographyData is
        /// never reached.
        /// </summary>
        private void UpdateGeoEntry(string geoData, string geoText, GeoOp geoDataOp, GeoOp geoTextOp, Obnevio.RepositoryAccess.EntryGeography geoEntry)
        {
            switch (geoDataOp)
            {
                case GeoOp.Remove:
                    // An empty byte array stands for no geography data.
                    geoEntry.GeoObject = new byte[0] { };
                    break;
                case GeoOp.Update:
                    Geography geography = Newtonsoft.Json.JsonConvert.DeserializeObject<Geography>(geoData);
                    byte[] ewkbGeographyData = GeographyUtils.GetEWKBFromGeography(geography);
                    geoEntry.GeoObject = ewkbGeographyData;
                    break;
                case GeoOp.Noop:
                    break;
            }

            switch (geoTextOp)
            {
                case GeoOp.Remove:
                    geoEntry.Text = string.Empty;
                    break;
                case GeoOp.Update:
                    geoEntry.Text = geoText;
                    break;
                case GeoOp.Noop:
                    break;
            }
        }
    }
}
