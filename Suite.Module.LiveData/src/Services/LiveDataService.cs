/*
 * Reads the comments stored for one experiment from the experiment database, opening a new
 * connection on each call and returning them as a list.
 */
using System.Collections.Generic;
using System.Linq;
using Suite.Infrastructure;
using Suite.Module.Common.Models;
using Suite.ServiceAgent;
using ExperimentDB = Suite.ServiceAgent.ExperimentDB;

namespace Suite.Module.LiveData.Services
{
    public class LiveDataService : ILiveDataService
    {
        public IList<Suite.ServiceAgent.Comment> GetComments(long experimentId)
        {

            IList<Suite.ServiceAgent.Comment> ret;

            using (var db = new ExperimentDB(SuiteConnection.ConnectionString))
            {
                // ToList runs the query inside the using block, so the rows are read before the
                // connection is disposed.
                ret = db.Comments.Where(c => c.ExperimentId == experimentId).ToList();
            }

            return ret;
        }
    }
}
