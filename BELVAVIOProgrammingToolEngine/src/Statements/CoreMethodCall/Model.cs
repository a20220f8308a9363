/*
 * Models a call to one method of the project's core tool: the method name, its description, and
 * one string value per argument in the method's argument order. Every change to the arguments
 * rebuilds a call statement through Builder from those name/value pairs. LoadState and SaveState
 * keep the arguments in MethodName and Arguments/Argument sections with Name and Value children.
 * DoCheckStatement compares the stored arguments with the core tool's current method and clears or
 * rebuilds the statement when validity changes.
 */
using System;
using System.Linq;
using System.Diagnostics;
using System.Collections.Generic;
using MivetixNET;

using SequenceTool.Models;
using SequenceTool.Models.Persistence;
using SequenceTool.Statements.CallCommon;

namespace SequenceTool.Statements.CoreMethodCall
{
   internal class Model : StatementModel
   {
      private IProjectModel projectData;
      private string methodName;
      private string methodDescription;
      private IList<ArgumentRecord> arguments;

      // Constructor for a new method call statement
      public Model(IProjectModel projectData, string methodName) : base(projectData)
      {
         // Looks the method up by exact name; an unknown name fails the trace assertion and then
         // throws ArgumentException.
         var method = projectData.CoreTool.Methods.FirstOrDefault(s => s.Name.Equals(methodName));
         Trace.Assert(method != null);
         if (method == null)
         {
            throw new ArgumentException("methodName must the name of an existing method");
         }
         this.projectData = projectData;
         // Each argument starts at its method default, rendered as text.
         Reinitialize(method);
         UpdateStatement();
      }

      // Constructor for creating a saved method call statement
      public Model(IProjectModel projectData, ISection section) : base(projectData)
      {
         // Stored before LoadState runs, because LoadState needs it to look up the method in the
         // core tool.
         this.projectData = projectData;
         LoadState(section);
         UpdateStatement();
      }

      public string MethodName
      {
         get { return methodName; }
      }

      public string MethodDescription
      {
         get { return methodDescription; }
      }

      // For convenience, arguments are exposed as an IEnumerable instead of an IList
      public IEnumerable<ArgumentRecord> ArgumentValues
      {
         get { return arguments; }
      }

      public override void LoadState(ISection section)
      {
         var nameValue = section.GetSingleDataSection("MethodName").Value;
         // Protect ourself from a bad serialized string. We don't want to pass 
         // something bad to the Mivetix subsystem
         if (!IsValidIdentifier(nameValue))
         {
            throw new DataException("Invalid method name");
         }
         var method = projectData.CoreTool.Methods.FirstOrDefault(s => s.Name.Equals(nameValue));
         if (method != null)
         {
            var argSection = section.GetSingleDataSection("Arguments").FindSections("Argument");
            // A missing Arguments list counts as zero entries, so a method with no arguments still
            // loads. Otherwise the saved count must equal the method's argument count.
            if ((argSection != null ? argSection.Count : 0) != method.Arguments.Length)
            {
               throw new DataException("Invalid number of arguments found in serialized data");
            }
            // Resets every argument to its default before the saved values are applied by name. A
            // name that appears twice overwrites its first value and leaves another argument at
            // its default.
            Reinitialize(method);
            if (argSection != null)
            {
               foreach (var argument in argSection)
               {
                  var a = argument.GetSingleDataSection("Name");
                  var v = argument.GetSingleDataSection("Value");
                  var argName = a.Value;
                  var argValue = v.Value;
                  try
                  {
                     // An unknown argument name makes SetArgumentValue throw, and that is reported
                     // as DataException.
                     SetArgumentValue(argName, argValue);
                  }
                  catch (Exception)
                  {
                     throw new DataException(string.Format("Method {0} has no argument argument by the name {1}", method.Name, argName));
                  }

               }
            }
         }
         else
         {
            throw new DataException("Method not found: " + nameValue);
         }
         UpdateStatement();
      }

      public override void SaveState(ISection section)
      {
         section.AddSection("MethodName", MethodName);
         var argumentData = section.AddSection("Arguments");
         foreach (var value in arguments)
         {
            var argument = argumentData.AddSection("Argument");
            argument.AddSection("Name", value.Argument.Name);
            argument.AddSection("Value", value.Value);
         }
      }

      /// <summary>
      /// Returns the value of the first argument with exactly that name, or throws
      /// ArgumentException if there is none.
      /// </summary>
      public string GetArgumentValue(string name)
      {
         var value = arguments.FirstOrDefault(s => s.Argument.Name.Equals(name));
         if (value == null)
         {
            throw new ArgumentException("Argument does not exist: " + name);
         }
         return value.Value;
      }

      public void SetArgumentValue(string name, string value)
      {
         var arg = arguments.FirstOrDefault(s => s.Argument.Name.Equals(name));
         if (arg == null)
         {
            throw new ArgumentException("Argument does not exist: " + name);
         }
         // The statement is rebuilt only when the value actually changes.
         if (!arg.Value.Equals(value))
         {
            arg.Value = value;
            UpdateStatement();
         }
      }

      protected override void DoCheckStatement(bool isConnected)
      {
         // Example: if the core tool's method loses an argument, the lists no longer match, so
         // validNow is false, Statement becomes null and IsValid turns false. Once the lists match
         // again, the statement is rebuilt from the stored values. Nothing happens while validity
         // stays the same.
         var method = projectData.CoreTool.Methods.FirstOrDefault(s => s.Name.Equals(methodName));
         var validNow = false;
         if (method != null)
         {
            validNow = CallCommon.Utils.AreArgumentListsIdentical(arguments, method.Arguments);
         }
         if (validNow != IsValid) 
         {
            if (validNow)
            {
               UpdateStatement();
            }
            else
            {
               Statement = null;
            }
            IsValid = validNow;
         }
      }

      private void Reinitialize(IMethodRecord method)
      {
         // Replaces the list rather than editing it, so earlier argument values are discarded.
         arguments = new List<ArgumentRecord>();
         foreach (var argument in method.Arguments)
         {
            var str = TypeSystem.ValueToString(argument.DefaultValue);
            var value = new ArgumentRecord();
            value.Argument = argument;
            value.Value = str;
            arguments.Add(value);
         }
         methodName = method.Name;
         methodDescription = method.Description;
      }

      private void UpdateStatement()
      {
         // Bindings follow the stored argument order, and each carries the argument name and its
         // value text.
         var arglist = new List<ICallStatement.ArgumentBinding>();
         foreach (var argument in arguments)
         {
            var binding = new ICallStatement.ArgumentBinding();
            binding.name = argument.Argument.Name;
            binding.value = argument.Value;
            arglist.Add(binding);
         }
         Statement = Builder.CreateCallStatement(methodName, arglist);
      }
   }
}
