/*
 * Contract for types that consume a stream's content through RenderStream.
 */
using System.IO;

namespace HttpPortable
{
    public interface IRenderer
    {
        void RenderStream(Stream stream);
    }
}
