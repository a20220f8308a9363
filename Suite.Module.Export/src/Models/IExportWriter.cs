/*
 * Receives export output through paired begin and end calls for section groups, sections and
 * records, with fields declared by name and type.
 */
using System;

namespace Suite.Module.Export.Models
{
    public interface IExportWriter : IDisposable
    {
        void BeginSectionGroup(string name);
        void EndSectionGroup();
        void BeginSection();
        void EndSection();
        void DeclareField(string name, ExportedFieldType type);
        void BeginRecord();
        void EndRecord();
        void AddField(object value);
    }
}
