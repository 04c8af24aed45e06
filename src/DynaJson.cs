/*
 * Provides static entry points that turn JSON text from a string, a stream or a TextReader into
 * objects through JsonParser, and write objects back out through Serializer. Every parse and
 * serialize call reads the shared static MaxDepth as its nesting limit. JsonArray is a growable
 * array of InternalObject values with its own enumerator.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;

namespace UyghurEditPP {

    public class DynaJson : JsonObject {

        /// <summary>
        /// Public and static, so changing it affects every later Parse and Serialize call in the
        /// process.
        /// </summary>
        public static int MaxDepth = 512; // maximum recursion depth when parsing Json data

        public DynaJson() { }

        public DynaJson(object obj) : base(obj) { }

        public static object Parse(string json) => Parse(new StringReader(json));

        /// <summary>
        /// A null encoding falls back to UTF-8.
        /// </summary>
        public static object Parse(Stream stream, Encoding encoding = null) => Parse(new StreamReader(stream, encoding ?? Encoding.UTF8));

        public static object Parse(TextReader reader) => JsonParser.Parse(reader, MaxDepth);

        public static void Serialize(object obj, TextWriter writer) => Serializer.Serialize(obj, writer, MaxDepth);

        public static string Serialize(object obj) {
            // The StringWriter collects the output, and its text becomes the returned string.
            var writer = new StringWriter();
            Serializer.Serialize(obj, writer, MaxDepth);
            return writer.ToString();
        }

    }

    /// <summary>
    /// Lightweight autogrowing JSON array implementation.
    /// </summary>
    internal class JsonArray {

        /// <summary>
        /// Starts with four slots. Add doubles the capacity when it is full, so the backing array
        /// grows 4, 8, 16.
        /// </summary>
        InternalObject[] _array = new InternalObject[4];

        public int Count { get; private set; }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal void Add(InternalObject obj) {
            if (Count == _array.Length) Array.Resize(ref _array, _array.Length * 2);
            _array[Count++] = obj;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal void RemoveAt(int index) {
            // Count is decremented before the copy, so it moves only the elements after index. For
            // example, with Count 5, RemoveAt(1) sets Count to 4 and shifts the 3 elements at 2..4
            // down to 1..3.
            Array.Copy(_array, index + 1, _array, index, --Count - index);
        }

        internal InternalObject this[int index] {
            get { if (index >= Count) throw new IndexOutOfRangeException("Index was outside the bounds of the array."); return _array[index]; }
            set { if (index >= Count) throw new IndexOutOfRangeException("Index was outside the bounds of the array."); _array[index] = value; }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Enumerator GetEnumerator() => new Enumerator(this);

        internal class Enumerator {

            private readonly InternalObject[] _array;
            private readonly int _count;
            private InternalObject _current;

            /// <summary>
            /// Starts at -1 so that the first MoveNext lands on index 0. When Count is 0, the first
            /// call returns false.
            /// </summary>
            public int Position { get; private set; } = -1;

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public Enumerator(JsonArray array) {
                // The array reference and the count are captured here. Items added after this
                // point are not enumerated, and after a resize the enumerator keeps reading the
                // old array.
                _array = array._array;
                _count = array.Count;
            }

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public bool MoveNext() {
                if (++Position == _count) return false;
                _current = _array[Position];
                return true;
            }

            public InternalObject Current => _current;

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public IEnumerable<InternalObject> GetEnumerable() {
                while (MoveNext()) yield return _current;
            }

        }

    }

}
