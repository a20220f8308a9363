using System.Collections.Generic;
using System;

namespace Suite.Module.ProjectExplorer.Models
{
    /// <summary>
    /// Items is replaced on each load; listen to ProjectItemsChanged rather than holding the list.
    /// </summary>
    public interface IProjectExplorerModel
    {
        IList<ProjectItem> Items { get; set; }

        event EventHandler ProjectItemsChanged;
        /// <summary>
        /// Load the project explorer items into a collection for binding on the view.
        /// </summary>
        void Load();
    }
}
