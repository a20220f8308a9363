/*
 * Read-only wrapper that exposes one deployment record's fields for display, turns its result into
 * text, and adds a selection flag of its own.
 */
using System;

namespace SequenceTool.Services.TelvaLio.Deployments
{
   internal class DeploymentViewModel
   {
      private global::TelvaLio.Services.Deployments.IDeploymentRecord model;

      public DeploymentViewModel(global::TelvaLio.Services.Deployments.IDeploymentRecord record)
      {
         model = record;
      }

      public string Name
      {
         get { return model.Name; }
      }

      public string Result
      {
         // Result is converted with ToString, so the view only ever sees its string form.
         get { return model.Result.ToString(); }
      }

      public string SequenceName
      {
         get { return model.SequenceName; }
      }

      public long DataSize
      {
         get { return model.DataSize; }
      }

      public DateTime Timestamp
      {
         get { return model.Timestamp; }
      }

      /// <summary>
      /// Selection is held only here and is never written to the wrapped record.
      /// </summary>
      public bool IsSelected { get; set; }

      public global::TelvaLio.Services.Deployments.IDeploymentRecord Model
      {
         get { return model; }
      }
   }
}
