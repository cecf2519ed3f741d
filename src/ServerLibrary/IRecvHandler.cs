namespace ServerLibrary
{
    /// <summary>
    /// Receives the packets of a connection, on the connection's receive thread.
    /// </summary>
    public interface IRecvHandler
    {
        /// <summary>
        /// One packet arrived on client (on a server, the connection of that client; server is then
        /// the server, on a client it is null).
        /// </summary>
        void OnRecvPacket(Packet pkg, BaseClient client, BaseServer server);
    }
}
