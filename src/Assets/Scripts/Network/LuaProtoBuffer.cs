/*
 * Declares an empty internal class with no members or behavior.
 */
using LuaInterface;
using PublicLibrary.EnumList;

namespace Assets.Scripts.Network
{
    class LuaProtoBuffer
    {
    }
}
