-- Entry of the Lua side that this program holds: LuaManager.StartMain runs Main().
-- It loads the socket bridge and opens matchmaking; the rest of the Lua main game is not here.
require "CSToLuaFunction"
require "SocketReceive"

function Main()
    GUIManager.Instance.PickupUI:Show()
end
