// Stand-in for the Java runtime types of Mono.Android (Java.Lang, Java.IO, Java.Util): the base of
// every bound type, boxed integers, the runtime and the clock.
using System;

namespace Java.Lang
{
    /// <summary>Base of every bound Android type; disposable like a Java peer.</summary>
    public class Object : IDisposable
    {
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Empty here; in Mono.Android disposing releases the Java peer's handle.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }

        /// <summary>Unboxes a java.lang.Integer.</summary>
        public static explicit operator int(Object value)
        {
            return ((Integer)value).IntValue();
        }
    }

    public class Integer : Object
    {
        private readonly int value;

        public Integer(int value)
        {
            this.value = value;
        }

        public int IntValue()
        {
            return value;
        }
    }

    public class Throwable : System.Exception
    {
        public Throwable(string message) : base(message)
        {
        }
    }

    public class Exception : Throwable
    {
        public Exception(string message) : base(message)
        {
        }
    }

    public class Runtime : Object
    {
        private static readonly Runtime runtime = new Runtime();

        public static Runtime GetRuntime()
        {
            return runtime;
        }

        public int AvailableProcessors()
        {
            return Environment.ProcessorCount;
        }
    }

    public static class JavaSystem
    {
        /// <summary>Wall-clock milliseconds since 1970 (UTC).</summary>
        public static long CurrentTimeMillis()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }
    }
}

namespace Java.IO
{
    /// <summary>An open file, named by its path.</summary>
    public class FileDescriptor : Java.Lang.Object
    {
        public FileDescriptor(string path)
        {
            Path = path;
        }

        public string Path { get; }
    }

    public class IOException : Java.Lang.Exception
    {
        public IOException(string message) : base(message)
        {
        }
    }

    public class FileNotFoundException : IOException
    {
        public FileNotFoundException(string message) : base(message)
        {
        }
    }
}

namespace Java.Util
{
    public sealed class UUID : Java.Lang.Object
    {
        private readonly Guid value;

        private UUID(Guid value)
        {
            this.value = value;
        }

        public static UUID FromString(string uuid)
        {
            // Guid.Parse throws FormatException on bad input and also accepts forms such as
            // braces, where Java's UUID.fromString throws IllegalArgumentException.
            return new UUID(Guid.Parse(uuid));
        }

        public override bool Equals(object obj)
        {
            return obj is UUID other && other.value == value;
        }

        public override int GetHashCode()
        {
            return value.GetHashCode();
        }

        public override string ToString()
        {
            return value.ToString();
        }
    }
}
