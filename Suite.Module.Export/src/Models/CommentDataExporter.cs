/*
 * Streams every comment from the item source into one "Comments" section group with three columns:
 * time, type and text.
 */
using System;
using System.Collections.Generic;
using Suite.Foundation.Converters;
using Suite.ServiceAgent;

namespace Suite.Module.Export.Models
{
	public class CommentDataExporter : IExporter<IExportItemSource<Comment>>
	{
		public void Export(IExportItemSource<Comment> source, IExportWriter sink)
		{
			sink.BeginSectionGroup("Comments");

			sink.DeclareField("Time (YYYY-MM-DD hh:mm:ss)", ExportedFieldType.DateTime);
			sink.DeclareField("Comment type", ExportedFieldType.String);
			sink.DeclareField("Comment", ExportedFieldType.String);

			sink.BeginSection();

			IList<Comment> items = new List<Comment>();

			// Items are pulled in parts into the same list, and the loop ends only when a
			// FetchPart call leaves the list empty.
			while (true)
			{
				source.FetchPart(items);
				if (items.Count == 0)
				{
					break;
				}

				foreach (Comment i in items)
				{
					sink.BeginRecord();
					var time = UnixTimeConverter.FromDBTime(i.TimeUpdated);
					// Rebuilding the DateTime drops fractional seconds but keeps Kind, so
					// 10:15:42.731 becomes 10:15:42.
					var csvTime = new DateTime(time.Year, time.Month, time.Day, time.Hour, time.Minute, time.Second,time.Kind);

					sink.AddField(csvTime);
					sink.AddField(i.CommentType);
					sink.AddField(i.Text);

					sink.EndRecord();
				}
			}

			sink.EndSection();

			sink.EndSectionGroup();
		}
	}
}
