// Stand-in for Unity's job system pieces the game uses: Unity.Collections (NativeArray, ReadOnly), Unity.Collections.LowLevel.Unsafe, Unity.Jobs (IJob) and Unity.Burst (plain, for running the game's scripts outside the engine).
// A NativeArray is a managed array here; copies of the struct share the same elements, as in Unity,
// so a job struct writes results its caller can read back after calling Execute().
using System;

namespace Unity.Collections
{
    public enum Allocator
    {
        Temp = 2,
        TempJob = 3,
        Persistent = 4
    }

    public struct NativeArray<T> : IDisposable where T : struct
    {
        private T[] buffer;

        public NativeArray(int length, Allocator allocator)
        {
            buffer = new T[length];
        }

        public int Length => buffer == null ? 0 : buffer.Length;

        public bool IsCreated => buffer != null;

        public T this[int index]
        {
            get
            {
                if (buffer == null)
                    throw new ObjectDisposedException("NativeArray");
                return buffer[index];
            }
            set
            {
                if (buffer == null)
                    throw new ObjectDisposedException("NativeArray");
                buffer[index] = value;
            }
        }

        public void Dispose()
        {
            buffer = null;
        }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter)]
    public sealed class ReadOnlyAttribute : Attribute
    {
    }
}

namespace Unity.Collections.LowLevel.Unsafe
{
    using System;

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class NativeDisableContainerSafetyRestrictionAttribute : Attribute
    {
    }
}

namespace Unity.Jobs
{
    public interface IJob
    {
        void Execute();
    }
}

namespace Unity.Burst
{
    using System;

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Assembly)]
    public class BurstCompileAttribute : Attribute
    {
    }
}
