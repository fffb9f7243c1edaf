/*
 * Contract for a checksum updated from an int, an array or a slice.
 */
namespace n0001.n02C6.n4A3A
{
    internal interface IChecksum
    {
        long Value { get; }
        void Reset();
        void Update(int value);
        void Update(byte[] buffer);
        void Update(byte[] buffer, int offset, int count);
    }
}
