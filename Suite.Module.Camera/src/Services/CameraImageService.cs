using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Suite.Foundation.Converters;
using Suite.Infrastructure;
using Suite.Infrastructure.Enums;
using Suite.Infrastructure.Interfaces;
using Suite.ServiceAgent;
using Image = Suite.ServiceAgent.Image;

namespace Suite.Module.Camera.Services
{
    /// <summary>
    /// Stores camera snapshots in the open experiment, as PNG, with the camera and magnification
    /// settings they were taken with, and lists, reads and deletes them.
    /// </summary>
    public class CameraImageService : ICameraImageService
    {
        private readonly IAppInfrastructure _appInfrastructure;

        public CameraImageService(IAppInfrastructure appInfrastructure)
        {
            _appInfrastructure = appInfrastructure;
        }

        /// <summary>
        /// Images go to an experiment that has been started or opened.
        /// </summary>
        public bool CanSaveToDb()
        {
            return _appInfrastructure.ExperimentSettings != null && _appInfrastructure.AppMode != AppMode.New;
        }

        /// <summary>
        /// The image is stored under the current experiment and its latest sub-experiment (the
        /// running logger or profile, if any). A name the experiment already holds gets a number,
        /// so each stored name can serve as an export file name; the stored name is returned.
        /// </summary>
        public string SaveImageToDb(Bitmap rawimage, DateTime acquisitionTime, int scaleBarSizeum, double pixelSizeum, double eyepiece, double zoom, double adapter, string name, string description)
        {
            long experimentId = _appInfrastructure.ExperimentSettings.ExperimentId;
            using (var stream = new MemoryStream())
            using (var db = new ExperimentDB(SuiteConnection.ConnectionString))
            {
                rawimage.Save(stream, ImageFormat.Png);

                string storedName = name;
                for (int number = 2; db.Images.Any(i => i.ExperimentId == experimentId && i.Image_Name == storedName); number++)
                {
                    storedName = name + " " + number;
                }

                db.Images.Add(new Image
                {
                    Image_Raw = stream.ToArray(),
                    ExperimentId = experimentId,
                    SubExperimentId = _appInfrastructure.LatestSubExperimentId,
                    Image_Name = storedName,
                    Image_Description = description,
                    Camera_AcquisitionTime = UnixTimeConverter.ToDBTime(acquisitionTime),
                    Camera_Adapter = adapter,
                    Camera_Zoom = zoom,
                    Camera_Eyepiece = eyepiece,
                    Image_ScalebarSizeum = scaleBarSizeum,
                    Camera_PixelSize_um = pixelSizeum
                });
                db.SaveChanges();
                return storedName;
            }
        }

        public byte[] GetImageFromDb(long id)
        {
            using (var db = new ExperimentDB(SuiteConnection.ConnectionString))
            {
                return db.Images.Where(i => i.Id == id).Select(i => i.Image_Raw).SingleOrDefault();
            }
        }

        /// <summary>
        /// The images of the current experiment, without their pixels.
        /// </summary>
        public IEnumerable<ImageInfo> GetAllImageInfos()
        {
            long experimentId = _appInfrastructure.ExperimentSettings.ExperimentId;
            using (var db = new ExperimentDB(SuiteConnection.ConnectionString))
            {
                return db.Images.Where(i => i.ExperimentId == experimentId).Select(i => new ImageInfo
                {
                    Id = i.Id,
                    ExperimentId = i.ExperimentId,
                    SubExperimentId = i.SubExperimentId,
                    Image_Name = i.Image_Name,
                    Image_Description = i.Image_Description,
                    Image_ScalebarSizeum = i.Image_ScalebarSizeum,
                    Camera_AcquisitionTime = i.Camera_AcquisitionTime,
                    Camera_Eyepiece = i.Camera_Eyepiece,
                    Camera_Adapter = i.Camera_Adapter,
                    Camera_Zoom = i.Camera_Zoom,
                    Camera_PixelSize_um = i.Camera_PixelSize_um
                }).ToList();
            }
        }

        public bool DeleteImage(long id)
        {
            return Delete(db => db.Images.Where(i => i.Id == id));
        }

        public bool DeleteImagesAttachedToSubExperiment(long experimentId, long? subExperimentId)
        {
            return Delete(db => db.Images.Where(i => i.ExperimentId == experimentId && i.SubExperimentId == subExperimentId));
        }

        /// <summary>
        /// True when anything was deleted.
        /// </summary>
        private static bool Delete(Func<ExperimentDB, IQueryable<Image>> images)
        {
            using (var db = new ExperimentDB(SuiteConnection.ConnectionString))
            {
                var found = images(db).ToList();
                db.Images.RemoveRange(found);
                db.SaveChanges();
                return found.Count > 0;
            }
        }
    }
}
