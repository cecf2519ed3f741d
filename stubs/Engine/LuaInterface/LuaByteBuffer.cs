// Stand-in for tolua's LuaInterface.LuaByteBuffer (tolua stand-in handing the Lua work to the MoonSharp package; not the real tolua).
namespace LuaInterface
{
    /// <summary>
    /// Bytes handed to Lua as a string (UTF-8); a Lua string passed to a LuaByteBuffer parameter
    /// arrives as its UTF-8 bytes.
    /// </summary>
    public class LuaByteBuffer
    {
        /// <summary>The bytes.</summary>
        public byte[] buffer;

        /// <summary>Wraps the bytes (not copied).</summary>
        public LuaByteBuffer(byte[] buffer)
        {
            this.buffer = buffer;
        }
    }
}
