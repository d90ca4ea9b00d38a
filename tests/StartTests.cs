/*
 * Starts a fresh copy of the program through ServiceFixture and checks its whole life cycle. The
 * application database exists and the log names the pipe after the process id. A GetUUID request
 * comes back as a GetUUID response, and stopping with SIGINT exits with code 0 and removes the
 * pipe's socket file.
 */
using System.IO;
using PrideMex.ApplicationRepository.Schemas;
using Xunit;

namespace PrideMex.ApplicationRepository.Tests
{
    public class StartTests
    {
        // The program's start (Main → RepositoryController.Start) brings the service up on its pipe; Ctrl-C → Stop brings it down.
        [Fact]
        public void ProgramStartsServiceOnItsPipeAndStopsOnCtrlC()
        {
            using (var service = new ServiceFixture())
            {
                Assert.True(File.Exists(Path.Combine(service.ProgramDir, "Applications", "AppInfo.db")));
                Assert.True(service.WaitForLog("pipe name:{A1D8E5E2-77F7-48E8-A976-205965B8396D}_" + service.Program.Id));
                Response response = service.Invoke(r => r.GetUUID = new GetUUIDRequest());
                Assert.Equal(Response.SelectionId.GetUUID, (Response.SelectionId)response.selectionId());

                Assert.Equal(0, service.Stop());
                Assert.False(File.Exists(service.PipeSocket));
            }
        }
    }
}
