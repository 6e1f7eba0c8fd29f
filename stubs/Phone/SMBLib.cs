// Stand-in for the SMB library's socket layer (SMBLib): no SMB sockets are ever opened here.
namespace SMBLib
{
    public static class SocketLayerSMB
    {
        public static int GetCountOpenedSockets()
        {
            return 0;
        }
    }
}
