// Stands in for Telerik UI for WPF: the data helpers (an observable collection, enum member lists).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace Telerik.Windows.Data
{
    public class RadObservableCollection<T> : ObservableCollection<T>
    {
        public RadObservableCollection()
        {
        }

        public RadObservableCollection(IEnumerable<T> collection)
            : base(collection)
        {
        }
    }

    public class EnumMemberViewModel
    {
        public string Name { get; set; }

        public object Value { get; set; }

        public string Description { get; set; }
    }

    public static class EnumDataSource
    {
        /// <summary>One item per enum member, with the text of its Description attribute where it has one.</summary>
        public static IEnumerable<EnumMemberViewModel> FromType<T>()
        {
            return typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static).Select(f => new EnumMemberViewModel
            {
                Name = f.Name,
                Value = f.GetValue(null),
                Description = f.GetCustomAttribute<DescriptionAttribute>()?.Description ?? f.Name
            }).ToList();
        }
    }
}
