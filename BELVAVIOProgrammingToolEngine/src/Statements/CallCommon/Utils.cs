/*
 * Helpers shared by call statements: one checks that stored argument records still match a
 * method's argument list, and one renders the records as text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MivetixNET;

namespace SequenceTool.Statements.CallCommon
{
   public class ArgumentRecord
   {
      public IToolMethodArgument Argument { get; set; }
      public string Value { get; set; }
   }

   public sealed class Utils
   {
      public static bool AreArgumentListsIdentical(IEnumerable<ArgumentRecord> list1, 
                                                   IEnumerable<IToolMethodArgument> list2)
      {
         // Walks both sequences in step. A differing name or type gives false, and so does either
         // list running out before the other; two empty lists give true.
         using (var enumerator2 = list2.GetEnumerator())
         {
            foreach (var record in list1)
            {
               if (!enumerator2.MoveNext())
               {
                  return false;
               }
               var arg = enumerator2.Current;
               if (!arg.Name.Equals(record.Argument.Name) || (arg.Type != record.Argument.Type))
               {
                  return false;
               }
            }
            if (enumerator2.MoveNext())
            {
               return false;
            }
         }

         return true;
      }

      public static string CreateArgumentSummary(IEnumerable<ArgumentRecord> arguments)
      {
         var s = new StringBuilder();
         // Set after the first entry, so a line break goes only between entries; records a=1 and
         // b=2 give "a = 1", then a newline, then "b = 2".
         var first = false;
         foreach (var argument in arguments)
         {
            if (first)
            {
               s.AppendLine();
            }
            s.Append(argument.Argument.Name);
            s.Append(" = ");
            s.Append(argument.Value);
            first = true;
         }
         return s.ToString();
      }
   }
}
