using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Evsavik.Dal;
using Evsavik.Dal.Entities;
using Xunit;

namespace Evsavik.Tests
{
    public class LocalDatabaseTests
    {
        [Fact]
        public async Task Initialize_CreatesTheTablesInTheDeviceDatabaseFile_AndKeepsARowWritten()
        {
            // Runs Device's static constructor first, so HOME points at the temporary folder
            // before the database file is opened.
            Device.Start();
            await LocalDatabaseService.Instance.Initialize();

            // The file sits under Documents because that is where SpecialFolder.Personal maps on
            // Linux.
            Assert.True(File.Exists(Path.Combine(Device.DataFolder, "Documents", "AccMobileApp00098")));
            Assert.NotNull(LocalDatabaseService.Instance.VillageTable);

            // A fresh guid, so the query finds only this row even if the table already holds
            // others.
            string homeGuid = System.Guid.NewGuid().ToString();
            await LocalDatabaseService.Instance.InsertAsync(new HomeListItemEntity { HomeGuid = homeGuid, Id = 7, Name = "Oak House", UserId = 1 });
            var homes = await LocalDatabaseService.Instance.VillageTable.Where(x => x.HomeGuid == homeGuid).ToListAsync();

            Assert.Equal("Oak House", homes.Single().Name);
        }
    }
}
