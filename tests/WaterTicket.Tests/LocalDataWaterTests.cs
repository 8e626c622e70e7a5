/*
 * Saves a user's water ticket through LocalDataWater into a temp folder and reads it back with new
 * instances. The Container first gets the app's encrypter, a path manager rooted at that folder,
 * file operations and the XML manager. The test adds a shared user, creates that user's data, adds
 * the sample ticket and saves. It then checks that the file on disk does not show the ticket's
 * text and that a fresh instance loads the user and each checked ticket field unchanged.
 */
using System.IO;
using System.Linq;
using SelveVia;
using SelveVia.Interfaces;
using SelveVia.IO;
using SelveVia.Models;
using IxleRia.Models;
using WaterTicket.DataAccess;
using WaterTicket.Models;
using WaterTicket.Shared.Managers;
using Xunit;

namespace WaterTicket.Tests
{
    public class LocalDataWaterTests
    {
        /// <summary>
        /// Overrides only DatabaseFolder, so the saved data lands in this test's own directory.
        /// </summary>
        private class FolderPathManager : PathManager
        {
            private readonly string folder;

            public FolderPathManager(string folder)
            {
                this.folder = folder;
            }

            public override string DatabaseFolder => folder;
        }

        [Fact]
        public async System.Threading.Tasks.Task AUsersTicketsAreSavedEncryptedAndLoadBackForThatUser()
        {
            // The "N" format gives 32 hex digits without hyphens, so each run gets its own folder
            // name.
            var folder = Path.Combine(Path.GetTempPath(), "wt-localdata-" + System.Guid.NewGuid().ToString("N"));
            // All four services are registered before any LocalDataWater is created or used.
            Container.Set<IEncrypter>(new CompanyDeviceEncrypter());
            Container.Set<IPathManager>(new FolderPathManager(folder));
            Container.Set<IFileOperations>(new FileOperations());
            Container.Set<IXmlManager>(new XmlManager());

            var localData = new LocalDataWater();
            await localData.AddNewUserToSharedData(new UserInfo { ApiKey = "KeyOfDriver1", FirstName = "Dana", PIN = "2468", UserServerId = 77, CompanyId = 6 });
            localData.CreateNewUserAndUserCreatedData("KeyOfDriver1");
            localData.AddWaterTicket(WaterTicketConversionTests.SampleTicket());
            Assert.True((await localData.SaveUserCreatedData()).Succeeded);

            // The path is asked for with the lower-case key although the data was saved under
            // "KeyOfDriver1", so reading it succeeds only if both name the same file.
            var stored = File.ReadAllText(Container.Get<IPathManager>().GetLocalUserDataDbPathFor("keyofdriver1"));
            // The stored file must not contain "slow pump" as plain text.
            Assert.DoesNotContain("slow pump", stored);

            // A new instance has nothing in memory, so everything below has to come from disk.
            var reloaded = new LocalDataWater();
            // The shared user data is loaded first, then the user is looked up, then that user's
            // own data is loaded.
            Assert.True((await reloaded.LoadSharedUserData()).Succeeded);
            Assert.IsType<UserInfo>(reloaded.GetUserInfo("KeyOfDriver1"));
            Assert.True(reloaded.LoadUserCreatedData("KeyOfDriver1").Succeeded);
            Assert.Equal("Dana", reloaded.CurrentUser.FirstName);

            var ticket = reloaded.UserCreatedData.WaterTickets.Single();
            Assert.Equal("ref-1", ticket.ClientReferenceId);
            // The checks cover a time of day, decimals, the seal list, nested delivery tickets,
            // the freight charges and raw image bytes.
            Assert.Equal(new System.TimeSpan(7, 15, 0), ticket.StartTimeLocal);
            Assert.Equal(120.5m, ticket.OpeningTankHeightInches);
            Assert.Equal(new[] { "S1", "S2" }, ticket.AllSeals.Select(item => item.SealValue));
            Assert.Equal(95.25m, ticket.DeliveryTickets.Single().TruckMeterVolume);
            Assert.Equal(2, ticket.AdditionalFreightCharges.Count);
            Assert.Equal(new byte[] { 1, 2, 3 }, ticket.AssociatedImages.Single().ImageAsByteArray);
            // The ticket is unsent, so the unsent list holds exactly this one ticket.
            Assert.False(ticket.IsSent);
            Assert.Single(reloaded.UserCreatedData.GetUnsentWaterDeliveryTickets());

            // Another user of the device has no data of their own.
            Assert.False(new LocalDataWater().LoadUserCreatedData("KeyOfDriver2").Succeeded);
            // Removed recursively, and only when every assert above has passed.
            Directory.Delete(folder, true);
        }
    }
}
