/*
 * Checks how the datamart client behaves when no server answers. Each request to a refused
 * loopback port gives the empty string, empty list or false that callers treat as no data. The URL
 * argument builder adds the debtor, and the section only when one is given, after the
 * authentication part.
 */
using System;
using System.Net;
using System.Net.Sockets;
using DatamartClient;
using Xunit;

namespace GALRIRIX.Tests.Datamart
{
    public class ClientWithoutServerTests
    {
        // A loopback port that nothing listens on: every request is refused at once.
        static string DeadUrl()
        {
            // Port 0 makes the system pick a free port. Stopping the listener right after reading
            // it leaves that port closed, so connections to it are refused instead of timing out.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return "http://127.0.0.1:" + port;
        }

        [Fact]
        public void UnreachableDatamartGivesTheEmptyAnswersTheCallersExpect()
        {
            var client = new Client(DeadUrl());

            Assert.False(client.Auth("token", "user@example.org"));
            Assert.Equal(string.Empty, client.GetKM("7700000000"));
            Assert.Empty(client.GetManagersInnForDebtor("7700000000"));
            Assert.False(client.UploadDeals("7700000000", "770000000001", "<deals/>"));
        }

        [Fact]
        public void UrlArgumentsCarryTheDebtorAndTheSectionOnlyWhenGiven()
        {
            var client = new Client(DeadUrl());
            var time = new DateTime(2020, 1, 2, 3, 4, 5, DateTimeKind.Utc);

            var plain = client.PrepareUrlArguments("token", "a@b.c", null, "7700000000", null, time);
            var withSection = client.PrepareUrlArguments("token", "a@b.c", null, "7700000000", "km.xml", time);

            Assert.EndsWith("&debtor_inn=7700000000", plain);
            Assert.EndsWith("&debtor_inn=7700000000&section=km.xml", withSection);
            // Both calls get the same token, login and time, so the full argument string must
            // begin with exactly what PrepareUrlArgument_fauth builds.
            Assert.StartsWith(client.PrepareUrlArgument_fauth("token", "a@b.c", time), plain);
        }
    }
}
