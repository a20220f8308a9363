/*
 * Deletes profiling records from the experiment database as a cascade: an experiment takes its
 * profiles, a profile takes its measurement data and analysis settings, and an analysis setting
 * takes its DS-and-theta settings and analysis data. Each method opens its own ExperimentDB
 * context on the shared suite connection string and commits with its own SaveChanges. A
 * higher-level delete therefore commits its children first, through separate contexts, before it
 * commits its own removal. Every failure is caught and logged as a warning, never rethrown, so
 * callers get no signal that a delete did not happen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using log4net;
using Suite.ServiceAgent;

namespace Suite.Application.Profiling.Sevice
{
    public class ProfilingService
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
             
        /// <summary>
        /// Returns the ids of the profiles that belonged to the experiment; if the failure comes
        /// before they are gathered, the list comes back empty.
        /// </summary>
        public List<long> DeleteProfileExperiment(long profileExperimentId)
        {
            var profileList = new List<long>();
            using (var context = new ExperimentDB(Infrastructure.SuiteConnection.ConnectionString))
            {
                try
                {
                    // The experiment removal is only staged here and reaches the database at the
                    // SaveChanges below, after every profile delete has already committed.
                    var experient = context.ProfileExperiments.Where(pexp => pexp.Id == profileExperimentId).FirstOrDefault();
                    context.ProfileExperiments.Remove(experient);
                    var profiles = context.Profiles.Where(pro => pro.ProfileExperimentId == profileExperimentId).ToList();

                    // Each DeleteProfile call saves in its own context, so a later failure in this
                    // method does not bring back profiles already deleted.
                    foreach (var profile in profiles)
                    {
                        DeleteProfile(profile.Id);
                    }

                    // The ids are collected after the deletes, so they come back even when some
                    // profile deletes only logged a warning.
                    foreach (var profile in profiles)
                    {
                        profileList.Add(profile.Id);
                    }

                    context.SaveChanges();
                }
                catch (Exception ex)
                {
                    Log.Warn("Could not delete profile experiment " + profileExperimentId, ex);
                }
            }

            return profileList;
        }

        public void DeleteProfile(long profileId)
        {
            using (var context = new ExperimentDB(Infrastructure.SuiteConnection.ConnectionString))
            {
                try
                {
                    var profile = context.Profiles.Where(pro => pro.Id == profileId).FirstOrDefault();
                    context.Profiles.Remove(profile);
                    var dataList = context.ProfileMeasurementDatas.Where(data => data.ProfileId == profileId).ToList();
                    // Measurement rows are removed together with the profile and are committed by
                    // this context's single SaveChanges.
                    foreach(var data in dataList)
                    context.ProfileMeasurementDatas.Remove(data);
                    // Only the ids are loaded, because DeleteAnalysis looks each row up again in
                    // its own context.
                    var analysisSettingIdList = context.ProfileAnalysisSettings.Where(an => an.ProfileId == profileId).Select(an => an.Id).ToList();
                    foreach (var analysisSettingsId in analysisSettingIdList)
                    {
                        // Each analysis is committed by DeleteAnalysis before this context saves
                        // the profile removal.
                        DeleteAnalysis(analysisSettingsId);
                    }
                    context.SaveChanges();
                }
                catch (Exception ex)
                {
                    Log.Warn("Could not delete profile " + profileId, ex);
                }
            }
        }

        public void DeleteAnalysis(long analysisId)
        {
            using (var context = new ExperimentDB(Infrastructure.SuiteConnection.ConnectionString))
            {
                try
                {
                    // Child rows are staged first and the settings row last, and all of them
                    // commit together in the one SaveChanges of this context.
                    var dSandList = context.DSAndThetaSettings.Where(ds => ds.ProfileAnalysisSettingsId == analysisId).ToList();
                    foreach (var ds in dSandList)
                    {
                        context.DSAndThetaSettings.Remove(ds);
                    }
                    var dataList = context.ProfileAnalysisDatas.Where(aData => aData.ProfileAnalysisSettingsId == analysisId).ToList();
                    foreach (var aData in dataList)
                    {
                        context.ProfileAnalysisDatas.Remove(aData);
                    }
                    
                    var settings = context.ProfileAnalysisSettings.Where(an => an.Id == analysisId).FirstOrDefault();
                    context.ProfileAnalysisSettings.Remove(settings);
                    context.SaveChanges();
                }
                catch (Exception ex)
                {
                    Log.Warn("Could not delete analysis " + analysisId, ex);
                }
            }
        }
    }
}
