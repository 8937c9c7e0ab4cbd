using Xunit;

namespace COM3D2.MelleVik.Plugin.Tests
{
    // PLAN.md の各ジョブを、ホストと同じ手順で動かす
    public class JobTests : HubTestBase
    {
        [Fact]
        public void StartHandshakeLogsThePeersAnswers()
        {
            string pszLog = hConsole.ToString();
            Assert.Contains("[PELVOVIK]: Plugin - TestPeer", pszLog);
            Assert.Contains("[PELVOVIK]:Protocols/TestPeer:True:PELVOVIKCore-1", pszLog);
        }
    }
}
