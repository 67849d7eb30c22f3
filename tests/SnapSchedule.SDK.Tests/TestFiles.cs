using System;
using System.Collections.Generic;
using System.IO;
using TORSATRA.SnapSchedule.SDK;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.Base;
using TORSATRA.SqlDriver.SDK;
using Xunit;

// The SDK holds one schedule connection string per process (Sql.ConnectionManager), so tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace SnapSchedule.SDK.Tests
{
    /// <summary>
    /// A folder of its own per test, and a schedule file made from the shipped schema script.
    /// </summary>
    internal sealed class TestFiles : IDisposable
    {
        internal readonly string Folder = Path.Combine(Path.GetTempPath(), "ssdk-" + Guid.NewGuid().ToString("N"));

        internal TestFiles()
        {
            Directory.CreateDirectory(Folder);
        }

        internal static string Script
        {
            get { return File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ScheduleSchema.sql")); }
        }

        internal string PathOf(string name)
        {
            return Path.Combine(Folder, name);
        }

        /// <summary>Creates a new schedule file through DatabaseManager.CreateDatabase.</summary>
        internal string NewSchedule(string name)
        {
            string file = PathOf(name);
            if (!new DatabaseManager().CreateDatabase(file, Script))
                throw new InvalidOperationException("CreateDatabase failed for " + file);
            return file;
        }

        /// <summary>Opens a schedule file for edit in a new Session.</summary>
        internal static Session Open(string file)
        {
            Session session = new Session();
            session.OpenSchedule(file);
            return session;
        }

        /// <summary>Adds definitions to a seeded category through the DefinitionDataManager and returns them saved.</summary>
        internal static List<Definition> AddDefinitions(Session session, DefinitionCategory.CategoryEnum category, params string[] descriptions)
        {
            DefinitionCategory definitionCategory = session.DefinitionDataManager.ReadDefinitionCategory(category);
            List<Definition> added = new List<Definition>();
            foreach (string description in descriptions)
            {
                Definition definition = new Definition();
                definition.Description = description;
                definitionCategory.Definitions.Add(definition);
                added.Add(definition);
            }
            Assert.True(session.DefinitionDataManager.SaveDefinitionCategory(definitionCategory));
            return added;
        }

        public void Dispose()
        {
            Sql.ReleaseConnection();
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }
}
