/*
 * Builds SQL Server statement text for entity classes by reflection. The public Create methods
 * cache one string per entity type, and the private Generate methods read the Entity, PrimaryKey
 * and ExcludeFromSql attributes to produce the table name, columns and parameters. Columns and
 * parameters are named after properties and sorted by name. GetKey supplies the key property and
 * throws when there is none.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace SelveVia.UITests.Orm
{
    public static class SqlGenerator
    {
        /// <summary>
        /// One cache per statement kind, keyed by type. Entries are never removed, and an empty
        /// string produced for a type without the Entity attribute is cached like any other result.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, string> SelectCache = new ConcurrentDictionary<Type, string>();
        private static readonly ConcurrentDictionary<Type, string> UpdateCache = new ConcurrentDictionary<Type, string>();
        private static readonly ConcurrentDictionary<Type, string> InsertCache = new ConcurrentDictionary<Type, string>();

        public static string CreateSelectQuery<TEntity>(string key = null)
        {
            // Only the default-key query is cached; a caller-supplied key is regenerated on every
            // call because the cache is keyed by type alone.
            if (string.IsNullOrEmpty(key))
            {
                // Two threads may both pass this check and both generate the query; TryAdd keeps
                // the first result, and generation is deterministic, so the returned text is the
                // same either way.
                if (!SelectCache.ContainsKey(typeof(TEntity)))
                {
                    SelectCache.TryAdd(typeof(TEntity), GenerateSelect<TEntity>());
                }

                return SelectCache[typeof(TEntity)];
            }

            return GenerateSelect<TEntity>(key);
        }

        public static string CreateUpdateQuery<TEntity>()
        {
            if (!UpdateCache.ContainsKey(typeof(TEntity)))
            {
                UpdateCache.TryAdd(typeof(TEntity), GenerateUpdate<TEntity>());
            }

            return UpdateCache[typeof(TEntity)];
        }

        public static string CreateInsertQuery<TEntity>()
        {
            if (!InsertCache.ContainsKey(typeof(TEntity)))
            {
                InsertCache.TryAdd(typeof(TEntity), GenerateInsert<TEntity>());
            }

            return InsertCache[typeof(TEntity)];
        }

        private static string GenerateUpdate<TEntity>()
        {
            var query = string.Empty;
            var type = typeof(TEntity);
            var entityAttribute = type.GetCustomAttribute<EntityAttribute>();

            if (entityAttribute != null)
            {
                // Skips key and excluded properties, sorts the rest by name and emits one [Name] =
                // @Name line each; TrimEnd then drops the final comma and newline. With key Id and
                // properties Name and Age, this gives [Age] = @Age and [Name] = @Name.
                var columns = type.GetProperties()
                                  .Where(prop => prop.GetCustomAttribute<ExcludeFromSqlAttribute>() == null
                                                 && prop.GetCustomAttribute<PrimaryKeyAttribute>() == null)
                                  .OrderBy(prop => prop.Name)
                                  .Aggregate(string.Empty, (current, prop) => $"{current}[{prop.Name}] = @{prop.Name},\n").TrimEnd('\n', ',');

                // GetKey throws ArgumentException when no property has PrimaryKey. Types without
                // the Entity attribute never reach this call because they return an empty string
                // earlier.
                var primaryKey = GetKey(type);

                if (primaryKey == null)
                {
                    return string.Empty;
                }

                query = $"UPDATE [{entityAttribute.Alias ?? type.Name}] SET {columns} WHERE {primaryKey.Name} = @{primaryKey.Name}";
            }

            return query;
        }

        private static string GenerateInsert<TEntity>()
        {
            var query = string.Empty;
            var type = typeof(TEntity);
            var entityAttribute = type.GetCustomAttribute<EntityAttribute>();

            if (entityAttribute == null)
            {
                throw new InvalidOperationException($"The entity {type.Name} needs to have the "
                                                  + "Entity attribute to generate sql");
            }

            var props = type.GetProperties()
                            .Where(prop => prop.GetCustomAttribute<ExcludeFromSqlAttribute>() == null
                                           && prop.GetCustomAttribute<PrimaryKeyAttribute>() == null)
                            .OrderBy(prop => prop.Name);

            // props is enumerated once per Aggregate; both passes sort by name, so the nth column
            // and the nth parameter name the same property, for example [Age],[Name] with
            // @Age,@Name.
            var columns = props.Aggregate(string.Empty, (current, prop) => $"{current}[{prop.Name}],\n").TrimEnd('\n', ',');
            var parameters = props.Aggregate(string.Empty, (current, prop) => $"{current}@{prop.Name},\n").TrimEnd('\n', ',');

            var primaryKey = GetKey(type);

            if (primaryKey == null)
            {
                return string.Empty;
            }

            // OUTPUT writes the new key into table variable @INS_ID, and the trailing SELECT
            // returns it as the result set.
            query = $"DECLARE @INS_ID TABLE(ins_id INT)  "
                  + $"INSERT INTO [{entityAttribute.Alias ?? type.Name}] "
                  + $"( {columns} ) OUTPUT inserted.{primaryKey.Name} INTO @INS_ID "
                  + $"VALUES ( {parameters} ) SELECT * FROM @INS_ID";

            return query;
        }

        private static string GenerateSelect<TEntity>(string key = null)
        {
            var query = string.Empty;
            var type = typeof(TEntity);
            var entityAttribute = type.GetCustomAttribute<EntityAttribute>();

            if (entityAttribute != null)
            {
                // A caller key is used verbatim as both column and parameter name, and GetKey runs
                // only when no key is given. For example, key TicketId on ExpenseTicket with no
                // alias gives SELECT * FROM [ExpenseTicket] WHERE TicketId = @TicketId.
                key = key ?? GetKey(type)?.Name;

                if (key == null)
                {
                    return string.Empty;
                }

                query = $"SELECT * FROM [{entityAttribute.Alias ?? type.Name}] WHERE {key} = @{key}";
            }

            return query;
        }

        private static PropertyInfo GetKey(Type entityType)
        {
            // Takes the first PrimaryKey property in GetProperties order, which .NET does not
            // guarantee, so a type with several marked properties may get any of them.
            var primaryKey = entityType.GetProperties()
                                       .FirstOrDefault(prop => prop.GetCustomAttribute<PrimaryKeyAttribute>() != null);

            if (primaryKey == null)
            {
                throw new ArgumentException($"{entityType.FullName} does not contain a primary key "
                                          + $"attribute required for query generation in {nameof(SqlGenerator)}");
            }

            return primaryKey;
        }
    }
}
