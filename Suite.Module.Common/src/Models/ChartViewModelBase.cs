/*
 * Chart view model base that adds no members to ViewModelBase.
 */
using Suite.Infrastructure.ViewModels;

namespace Suite.Module.Common.Models
{
    public class ChartViewModelBase : ViewModelBase
    {
        public ChartViewModelBase()
        {
            
        }        
    }
}
