/*
 * Starts one in-process server for the whole "server" collection, on the SambaServer prefix from
 * app settings and with seed.json from the output folder, and stops it when the collection is
 * done.
 */
using System;
using System.Configuration;
using System.IO;
using Xunit;

namespace Backend.Tests
{
    /// <summary>Starts the stand-in server in-process on the prefix the test settings name (SambaServer).</summary>
    public sealed class ServerFixture : IDisposable
    {
        public StandInServer.Server Server { get; }

        public string Root => ConfigurationManager.AppSettings["SambaServer"];

        public ServerFixture()
        {
            Server = new StandInServer.Server(Root + "/", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "seed.json"));
            Server.Start();
        }

        public void Dispose() => Server.Dispose();
    }

    /// <summary>
    /// Ties the name used in Collection("server") to ServerFixture, so xUnit builds one fixture and
    /// injects it into every class in that collection.
    /// </summary>
    [CollectionDefinition("server")]
    public class ServerCollection : ICollectionFixture<ServerFixture>
    {
    }
}
