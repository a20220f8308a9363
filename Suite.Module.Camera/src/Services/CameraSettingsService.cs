/*
 * Keeps the camera module's settings in the common database. It uses one selected-settings row,
 * which holds the export name, the export description and the ids of the chosen adapter, eyepiece
 * and zoom rows, plus three lookup tables of magnification factors. The constructor seeds the
 * database first, so the row and the lookup tables exist before any getter runs. Each public
 * method then opens its own short-lived context, reads or writes the first selected-settings row,
 * and saves. Magnification reads resolve the stored ids against the lookup tables, and the total
 * magnification is the product of the three factors found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Suite.Infrastructure;
using Suite.Module.Camera.Models;
using Suite.Module.Camera.Models.Interfaces;
using Suite.ServiceAgent;

namespace Suite.Module.Camera.Services
{
    public class CameraSettingsService : ICameraSettingsService
    {
        /// <summary>
        /// Written by name seeding and by SetImageExportNameToDefault; it satisfies ImageNameRegex,
        /// so the default is always a name SetImageExportName would also accept.
        /// </summary>
        private const string DefaultExportName = "UniCam Snapshot";
        /// <summary>
        /// Anchored to the whole string, the pattern rejects a name that starts with a reserved
        /// device name followed by a dot or the end, starts with whitespace, or starts with two or
        /// more dots. It also rejects any of the characters \ / : * " ? &lt; &gt; |, and a name
        /// ending in whitespace or a dot. Length must be 1 to 254 characters; for example "NUL.txt"
        /// and "scan." fail, "scan 1" passes.
        /// </summary>
        private const string ImageNameRegex = @"\A(?!(?i:COM[0-9]|CON|LPT[0-9]|NUL|PRN|AUX|com[0-9]|con|lpt[0-9]|nul|prn|aux)(?:\.|\z)|\s|[\.]{2,})[^\\/:*""?<>|]{1,254}(?<![\s\.])\z";

        /// <summary>
        /// Every new instance runs the seeding, so constructing the service touches the database;
        /// the getters below rely on it having left exactly one settings row with valid selections.
        /// </summary>
        public CameraSettingsService()
        {
            SeedDatabase();
        }

        /// <summary>
        /// Reads the three ids from the selected row and looks each up in its own table, returning
        /// both the factor and the id so callers can pass the fields back to
        /// SetSavedMagnificationSettings.
        /// </summary>
        public void GetSavedMagnificationSettings(out IMagnificationCalculationField adapter, out IMagnificationCalculationField eyepiece, out IMagnificationCalculationField zoom)
        {
            using (CommonDBEntities model = new CommonDBEntities(SuiteConnection.CommonDbConnectionString))
            {
                CommonCameraSelectedSetting settings = model.CommonCameraSelectedSettings.FirstOrDefault();
                CommonCameraAdapterSetting adapterSetting = model.CommonCameraAdapterSettings.FirstOrDefault(a => a.Id == settings.AdapterSettingId);
                CommonCameraZoomSetting zoomSetting = model.CommonCameraZoomSettings.FirstOrDefault(a => a.Id == settings.ZoomSettingId);
                CommonCameraEyepieceSetting eyepieceSetting = model.CommonCameraEyepieceSettings.FirstOrDefault(a => a.Id == settings.EyepieceSettingId);

                adapter = new MagnificationCalculationField() { Value = adapterSetting.Adapter, Id = adapterSetting.Id };
                eyepiece = new MagnificationCalculationField() { Value = eyepieceSetting.Eyepiece, Id = eyepieceSetting.Id };
                zoom = new MagnificationCalculationField() { Value = zoomSetting.Zoom, Id = zoomSetting.Id };
            }
        }

        /// <summary>
        /// Only each field's Id is stored and Value is ignored, so the fields should come from
        /// GetMagnificationSettingsList. The parameter order here is eyepiece, zoom, adapter,
        /// unlike the getter's adapter, eyepiece, zoom.
        /// </summary>
        public void SetSavedMagnificationSettings(IMagnificationCalculationField eyepiece, IMagnificationCalculationField zoom, IMagnificationCalculationField adapter)
        {
            using (CommonDBEntities model = new CommonDBEntities(SuiteConnection.CommonDbConnectionString))
            {
                // First() throws on an empty table; the constructor's seeding makes sure a row
                // exists.
                CommonCameraSelectedSetting setting = model.CommonCameraSelectedSettings.First();
                setting.AdapterSettingId = adapter.Id;
                setting.EyepieceSettingId = eyepiece.Id;
                setting.ZoomSettingId = zoom.Id;
                model.SaveChanges();
            }
        }

        public void GetMagnificationSettingsList(out IEnumerable<IMagnificationCalculationField> adapterList, out IEnumerable<IMagnificationCalculationField> eyepieceList, out IEnumerable<IMagnificationCalculationField> zoomList)
        { //not the most efficient and if there will be a lot of settings we should consider only pulling the nessasary info from the db.
            using (CommonDBEntities model = new CommonDBEntities(SuiteConnection.CommonDbConnectionString))
            {
                CommonCameraSelectedSetting settings = model.CommonCameraSelectedSettings.First();
                // ToList runs each query while the context is still open, so the returned lists
                // stay usable after it is disposed.
                adapterList = model.CommonCameraAdapterSettings.Select(a => new MagnificationCalculationField() { Value = a.Adapter, Id = a.Id }).ToList();
                eyepieceList = model.CommonCameraEyepieceSettings.Select(o => new MagnificationCalculationField() { Value = o.Eyepiece, Id = o.Id }).ToList();
                zoomList = model.CommonCameraZoomSettings.Select(z => new MagnificationCalculationField() { Value = z.Zoom, Id = z.Id }).ToList();
            }
        }

        public double GetSavedTotalMagnification()
        {
            GetSavedMagnificationSettings(out IMagnificationCalculationField adapter, out IMagnificationCalculationField eyepiece, out IMagnificationCalculationField zoom);
            // Example: adapter 0.5, eyepiece 10 and zoom 2.0 give 0.5 × 10 × 2.0 = 10.
            return adapter.Value * eyepiece.Value * zoom.Value;
        }

        public Regex GetImageNameRegex()
        {
            // A new Regex is built on every call from the same pattern SetImageExportName checks,
            // so callers can validate a name before trying to save it.
            return new Regex(ImageNameRegex);
        }

        #region Export name and description
        /// <summary>
        /// Gets the current image export name
        /// </summary>
        /// <returns>the export name</returns>
        public string GetImageExportName()
        {
            using (var commonDb = new CommonDBEntities(SuiteConnection.CommonDbConnectionString))
            {
                return commonDb.CommonCameraSelectedSettings.First().ImageExportName;
            }
        }

        /// <summary>
        /// Sets the image export name.
        /// </summary>
        /// <param name="name">The new export name</param>
        /// <returns>true if the set is correct,false if the set fails</returns>
        public bool SetImageExportName(string name)
        {
            using (var commonDb = new CommonDBEntities(SuiteConnection.CommonDbConnectionString))
            {
                Regex regex = new Regex(ImageNameRegex);
                // A name that fails the pattern leaves the stored name untouched and returns
                // false. A null name makes IsMatch throw instead.
                if (regex.IsMatch(name))
                {
                    commonDb.CommonCameraSelectedSettings.First().ImageExportName = name;
                    commonDb.SaveChanges();
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Sets the name of the image export to the default export name.
        /// </summary>
        public void SetImageExportNameToDefault()
        {
            using (var commonDb = new CommonDBEntities(SuiteConnection.CommonDbConnectionString))
            {
                // Skips the regex check; the default constant already satisfies it.
                commonDb.CommonCameraSelectedSettings.First().ImageExportName = DefaultExportName;
                commonDb.SaveChanges();
            }
        }

        /// <summary>
        /// Sets the image export description.
        /// </summary>
        /// <param name="description">The new export description</param>
        /// <returns>true if the set is correct,false if the set fails</returns>
        public bool SetImageExportDescription(string description)
        {
            using (var commonDb = new CommonDBEntities(SuiteConnection.CommonDbConnectionString))
            {
                // Unlike the name, the description is not validated: any string is stored and true
                // is returned unless saving throws.
                commonDb.CommonCameraSelectedSettings.First().ImageExportDescription = description;
                commonDb.SaveChanges();
                return true;
            }
        }

        /// <summary>
        /// Gets the current image export description
        /// </summary>
        /// <returns>the export description</returns>
        public string GetImageExportDescription()
        {
            using (var commonDb = new CommonDBEntities(SuiteConnection.CommonDbConnectionString))
            {
                return commonDb.CommonCameraSelectedSettings.First().ImageExportDescription;
            }
        }
        #endregion


        #region Database Seed

        private void SeedDatabase()
        {
            // Order matters: the two later steps call First() on the settings table, which
            // InitializeSettingsTable guarantees is non-empty.
            InitializeSettingsTable();
            SeedDefaultNameSettings();
            SeedMagnificationSettings();
        }


        private void InitializeSettingsTable()
        {
            using (CommonDBEntities model = new CommonDBEntities(SuiteConnection.CommonDbConnectionString))
            {
                // Duplicates are not trimmed to one; every row is deleted, and the next check then
                // inserts a single fresh row. Its name and selections are refilled by the
                // following seeding steps.
                if (model.CommonCameraSelectedSettings.Count() > 1) //if there are more settings than indicated
                {
                    model.CommonCameraSelectedSettings.RemoveRange(model.CommonCameraSelectedSettings.Where(t => true)); //remove those entries
                    model.SaveChanges();
                }
                // Runs after the removal above, so both an empty table and one that had duplicates
                // end with exactly one row.
                if (model.CommonCameraSelectedSettings.Count() == 0) //if there is no entry in settingstable
                {
                    CommonCameraSelectedSetting setting = new CommonCameraSelectedSetting();
                    model.CommonCameraSelectedSettings.Add(setting); //add entry
                    model.SaveChanges();
                }
            }
        }
        

        private void SeedDefaultNameSettings()
        {
            using (CommonDBEntities model = new CommonDBEntities(SuiteConnection.CommonDbConnectionString))
            {
                // Fills the default only when the name is null or empty, such as on a row just
                // created by InitializeSettingsTable, so a user-chosen name survives restarts.
                if(string.IsNullOrEmpty(model.CommonCameraSelectedSettings.First().ImageExportName)) //only set name if there is not yet one.
                {
                    model.CommonCameraSelectedSettings.First().ImageExportName = DefaultExportName;
                    model.SaveChanges();
                }
            }
        }

        private void SeedMagnificationSettings()
        {
            using (CommonDBEntities model = new CommonDBEntities(SuiteConnection.CommonDbConnectionString))
            {
                // Loaded before any rows are added, so the Any checks below compare the stored ids
                // against the rows that existed before seeding.
                var adapterList = model.CommonCameraAdapterSettings.ToList();
                var zoomList = model.CommonCameraZoomSettings.ToList();
                var eyepieceList = model.CommonCameraEyepieceSettings.ToList();

                bool setChanged = false;

                // Each lookup table is seeded only when it is empty; a table with even one row is
                // left as it is.
                if (adapterList.Count == 0)
                {
                    model.CommonCameraAdapterSettings.Add(new CommonCameraAdapterSetting { Adapter = 0.4 });
                    model.CommonCameraAdapterSettings.Add(new CommonCameraAdapterSetting { Adapter = 0.5 });
                    model.CommonCameraAdapterSettings.Add(new CommonCameraAdapterSetting { Adapter = 0.63 });
                    model.CommonCameraAdapterSettings.Add(new CommonCameraAdapterSetting { Adapter = 1.0 });
                    model.CommonCameraAdapterSettings.Add(new CommonCameraAdapterSetting { Adapter = 1.6 });
                    model.CommonCameraAdapterSettings.Add(new CommonCameraAdapterSetting { Adapter = 2.5 });
                    setChanged = true;
                }
                if (zoomList.Count == 0)
                {
                    model.CommonCameraZoomSettings.Add(new CommonCameraZoomSetting { Zoom = 0.63 });
                    model.CommonCameraZoomSettings.Add(new CommonCameraZoomSetting { Zoom = 0.65 });
                    model.CommonCameraZoomSettings.Add(new CommonCameraZoomSetting { Zoom = 0.7 });
                    model.CommonCameraZoomSettings.Add(new CommonCameraZoomSetting { Zoom = 0.75 });
                    model.CommonCameraZoomSettings.Add(new CommonCameraZoomSetting { Zoom = 0.8 });
                    model.CommonCameraZoomSettings.Add(new CommonCameraZoomSetting { Zoom = 1.0 });
                    model.CommonCameraZoomSettings.Add(new CommonCameraZoomSetting { Zoom = 1.2 });
                    model.CommonCameraZoomSettings.Add(new CommonCameraZoomSetting { Zoom = 1.25 });
                    model.CommonCameraZoomSettings.Add(new CommonCameraZoomSetting { Zoom = 1.6 });
                    model.CommonCameraZoomSettings.Add(new CommonCameraZoomSetting { Zoom = 2.0 });
                    model.CommonCameraZoomSettings.Add(new CommonCameraZoomSetting { Zoom = 2.5 });
                    model.CommonCameraZoomSettings.Add(new CommonCameraZoomSetting { Zoom = 3.0 });
                    model.CommonCameraZoomSettings.Add(new CommonCameraZoomSetting { Zoom = 3.2 });
                    model.CommonCameraZoomSettings.Add(new CommonCameraZoomSetting { Zoom = 4.0 });
                    model.CommonCameraZoomSettings.Add(new CommonCameraZoomSetting { Zoom = 5.0 });
                    model.CommonCameraZoomSettings.Add(new CommonCameraZoomSetting { Zoom = 6.3 });
                    model.CommonCameraZoomSettings.Add(new CommonCameraZoomSetting { Zoom = 8.0 });
                    model.CommonCameraZoomSettings.Add(new CommonCameraZoomSetting { Zoom = 10.0 });
                    model.CommonCameraZoomSettings.Add(new CommonCameraZoomSetting { Zoom = 11.2 });
                    model.CommonCameraZoomSettings.Add(new CommonCameraZoomSetting { Zoom = 12.5 });
                    model.CommonCameraZoomSettings.Add(new CommonCameraZoomSetting { Zoom = 15.0 });
                    setChanged = true;
                }
                if (eyepieceList.Count == 0)
                {
                    model.CommonCameraEyepieceSettings.Add(new CommonCameraEyepieceSetting { Eyepiece = 10 });
                    model.CommonCameraEyepieceSettings.Add(new CommonCameraEyepieceSetting { Eyepiece = 16 });
                    model.CommonCameraEyepieceSettings.Add(new CommonCameraEyepieceSetting { Eyepiece = 25 });
                    setChanged = true;
                }

                CommonCameraSelectedSetting selected = model.CommonCameraSelectedSettings.First();
                // Rewrites the selection when a table was just seeded or any stored id matches no
                // existing row, for example an id left as the default of a freshly created
                // settings row. All three selections are reset together, even if only one was
                // invalid.
                if (setChanged
                    || !adapterList.Any(a => a.Id == selected.AdapterSettingId)
                    || !zoomList.Any(z => z.Id == selected.ZoomSettingId)
                    || !eyepieceList.Any(e => e.Id == selected.EyepieceSettingId)) //we only save and update the settings when it is needed.
                {
                    // Saving first stores the newly added lookup rows; database queries do not see
                    // unsaved added entities, so the First() calls below could not return them
                    // otherwise.
                    model.SaveChanges();
                    // Picks whatever row each table returns first, with no ordering, and the
                    // second save persists these ids.
                    model.CommonCameraSelectedSettings.First().EyepieceSettingId = model.CommonCameraEyepieceSettings.First().Id;
                    model.CommonCameraSelectedSettings.First().AdapterSettingId = model.CommonCameraAdapterSettings.First().Id;
                    model.CommonCameraSelectedSettings.First().ZoomSettingId = model.CommonCameraZoomSettings.First().Id;
                    model.SaveChanges();
                }
            }
        }

        #endregion //Database Seed
    }

}
