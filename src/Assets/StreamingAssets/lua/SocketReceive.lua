-- Socket codec: every packet the C# clients receive comes here as a JSON payload string.
SocketReceive = {}

-- Fight packets are parsed and handed back to the fight handlers in C#; packets of the other
-- servers belong to the Lua main game, which this program does not hold.
function SocketReceive.OnRecvPacket(serverId, code, thirdCode, buffer)
    if serverId ~= ClientType.Fight then
        return
    end
    local data = {}
    if buffer ~= nil and buffer ~= "" then
        data = json.parse(buffer)
    end
    SocketManager.Instance.Received:HandleFightPkgFromLua(code, thirdCode, data)
end

return SocketReceive
