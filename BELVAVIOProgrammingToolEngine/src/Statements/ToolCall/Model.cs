/*
 * Keeps a tool method call's tool and method names and one expression string per argument, checks
 * them against the project's tools, and holds the script statement built from them. A new call
 * takes its arguments and defaults from the method it finds; a loaded call takes them from the
 * saved section and then checks them. Validity decides whether Statement holds a built call or
 * null, and each assignment to Statement raises Changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MivetixNET;
using SequenceTool.Models;
using SequenceTool.Models.Persistence;
using SequenceTool.Statements.CallCommon;

namespace SequenceTool.Statements.ToolCall
{
   /// <summary>
   /// A call of a method of one of the project's tools: the tool and method names and one value
   /// (an expression) per argument, in the method's argument order. It is valid while the tool
   /// set still has the method with the same arguments.
   /// </summary>
   internal class Model : StatementModel
   {
      private readonly IProjectModel projectData;
      private string toolName;
      private string methodName;
      private string methodDescription;
      private IList<ArgumentRecord> arguments;

      public Model(IProjectModel projectData, string toolName, string methodName) : base(projectData)
      {
         this.projectData = projectData;
         var method = FindMethod(toolName, methodName);
         if (method == null)
         {
            // Unlike loading, a new call needs the method to exist, so an unknown tool or method
            // throws here.
            throw new ArgumentException("No method " + methodName + " of tool " + toolName);
         }
         Reinitialize(toolName, method);
         // IsValid is still true from the base constructor, so the first statement is built
         // without a check.
         UpdateStatement();
      }

      public Model(IProjectModel projectData, ISection section) : base(projectData)
      {
         this.projectData = projectData;
         LoadState(section);
      }

      public string ToolName
      {
         get { return toolName; }
      }

      public string MethodName
      {
         get { return methodName; }
      }

      public string MethodDescription
      {
         get { return methodDescription; }
      }

      public IEnumerable<ArgumentRecord> ArgumentValues
      {
         get { return arguments; }
      }

      /// <summary>
      /// A call whose method the tool set doesn't have (or has with other arguments) loads as an
      /// invalid statement that keeps its saved values.
      /// </summary>
      public override void LoadState(ISection section)
      {
         var tool = section.GetSingleDataSection("ToolName").Value;
         var method = section.GetSingleDataSection("MethodName").Value;
         if (!IsValidIdentifier(tool) || !IsValidIdentifier(method))
         {
            throw new DataException("Invalid tool or method name");
         }
         var saved = new List<ArgumentRecord>();
         // If FindSections gives null, the call loads with zero arguments instead of failing.
         foreach (var argument in section.GetSingleDataSection("Arguments").FindSections("Argument") ?? new List<ISection>())
         {
            var type = argument.GetSingleDataSection("Type").Value;
            MivetixNET.ValueType valueType;
            // Type is parsed back from the enum name that SaveState writes, and any text
            // Enum.TryParse rejects stops the load.
            if (!Enum.TryParse(type, out valueType))
            {
               throw new DataException("Invalid argument type: " + type);
            }
            saved.Add(new ArgumentRecord
            {
               Argument = new ToolMethodArgument(valueType, argument.GetSingleDataSection("Name").Value, TypeSystem.DefaultValueOf(valueType), string.Empty),
               Value = argument.GetSingleDataSection("Value").Value
            });
         }
         // The fields are assigned only after every argument has parsed, so a DataException above
         // leaves them unchanged.
         toolName = tool;
         methodName = method;
         arguments = saved;
         // Called directly, so IsConnected is left as it was. Statement starts null, so a valid
         // call is built here, while an invalid one stays null and keeps its saved values.
         DoCheckStatement(false);
      }

      public override void SaveState(ISection section)
      {
         section.AddSection("ToolName", toolName);
         section.AddSection("MethodName", methodName);
         var argumentData = section.AddSection("Arguments");
         foreach (var value in arguments)
         {
            var argument = argumentData.AddSection("Argument");
            argument.AddSection("Name", value.Argument.Name);
            argument.AddSection("Type", value.Argument.Type.ToString());
            argument.AddSection("Value", value.Value);
         }
      }

      public string GetArgumentValue(string name)
      {
         return FindArgument(name).Value;
      }

      public void SetArgumentValue(string name, string value)
      {
         var argument = FindArgument(name);
         // An unchanged value skips the rebuild, so the statement keeps its step id and no Changed
         // event fires.
         if (!argument.Value.Equals(value))
         {
            argument.Value = value;
            UpdateStatement();
         }
      }

      protected override void DoCheckStatement(bool isConnected)
      {
         var method = FindMethod(toolName, methodName);
         IsValid = method != null && CallCommon.Utils.AreArgumentListsIdentical(arguments, method.Arguments);
         if (IsValid)
         {
            // methodDescription is only refreshed while the call is valid, so a call that loaded
            // invalid has none.
            methodDescription = method.Description;
         }
         // Rebuilt only when its validity changes: a new statement has lost the step id of the last build.
         if (IsValid != (Statement != null))
         {
            // For example, a call loaded while its tool was missing has IsValid false and
            // Statement null. Once the tool appears, true differs from false and the statement is
            // built; on later checks where both are true, nothing is rebuilt.
            UpdateStatement();
         }
      }

      private IMethodRecord FindMethod(string tool, string method)
      {
         // Names are compared with case-sensitive string.Equals and the first match wins; the
         // result is null if either the tool or the method is missing.
         var record = projectData.Tools.FirstOrDefault(s => s.Name.Equals(tool));
         return record == null ? null : record.Methods.FirstOrDefault(s => s.Name.Equals(method));
      }

      private ArgumentRecord FindArgument(string name)
      {
         var argument = arguments.FirstOrDefault(s => s.Argument.Name.Equals(name));
         if (argument == null)
         {
            throw new ArgumentException("Argument does not exist: " + name);
         }
         return argument;
      }

      private void Reinitialize(string tool, IMethodRecord method)
      {
         arguments = method.Arguments.Select(a => new ArgumentRecord { Argument = a, Value = TypeSystem.ValueToExpressionString(a.DefaultValue) }).ToList();
         toolName = tool;
         methodName = method.Name;
         methodDescription = method.Description;
      }

      private void UpdateStatement()
      {
         // Bindings carry name and value in the stored argument order; an invalid call sets
         // Statement to null, which still raises Changed.
         Statement = IsValid
            ? Builder.CreateToolCallStatement(toolName, methodName, arguments.Select(a => new IToolCallStatement.ArgumentBinding { name = a.Argument.Name, value = a.Value }).ToList())
            : null;
      }
   }
}
