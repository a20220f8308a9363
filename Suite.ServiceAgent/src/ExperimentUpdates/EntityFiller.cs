using System;
using System.Collections.Generic;
using System.Data.SQLite;

namespace Suite.ServiceAgent.ExperimentUpdates
{
	/// <summary>
	/// Reads every row of a reader into a list of entities, matching columns to properties by name.
	/// The list is complete on return, so it outlives the reader.
	/// </summary>
	internal class EntityFiller<TEntity> where TEntity : new()
	{
		public IEnumerable<TEntity> Fill(SQLiteDataReader reader)
		{
			var entities = new List<TEntity>();
			while (reader.Read())
			{
				var entity = new TEntity();
				for (int i = 0; i < reader.FieldCount; i++)
				{
					var property = typeof(TEntity).GetProperty(reader.GetName(i));
					if (property != null && !reader.IsDBNull(i))
					{
						var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
						property.SetValue(entity, Convert.ChangeType(reader.GetValue(i), type));
					}
				}
				entities.Add(entity);
			}
			return entities;
		}
	}
}
