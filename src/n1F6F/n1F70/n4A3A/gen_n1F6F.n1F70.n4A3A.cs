/*
 * The same members as n0001.n02C6.n4A3A.IChecksum, but a separate interface type.
 */
namespace n1F6F.n1F70.n4A3A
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
