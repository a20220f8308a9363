/*
 * Fetches the comments stored for an experiment, by its id.
 */
using Suite.ServiceAgent;
using System.Collections.Generic;

namespace Suite.Module.LiveData.Services
{
    public interface ILiveDataService
    {
        IList<Comment> GetComments(long experimentId);
    }
}
