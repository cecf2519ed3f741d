-- Lua functions that the C# code calls by name.

-- Writes the request's parameter table as JSON and sends it to the fight server.
-- secondCode -1 means the packet has no sub-code; params is nil when the request has no body.
function SendFightServerPkg(firstCode, secondCode, params)
    local payload = nil
    if params ~= nil then
        payload = json.serialize(params)
    end
    SocketManager.Instance.Out:SendSocketPkg(ClientType.Fight, firstCode, secondCode, payload)
end
