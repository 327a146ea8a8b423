/*
 * Converts objects to and from a binary stream format, with one Binary per CLR type held in the
 * static Serializer registry. The registry builds entries lazily on first lookup. Primitive
 * numbers are written most significant byte first. Strings and byte arrays are written as a
 * presence byte, an Int32 length and the payload. Other types come from descriptors in the
 * Serialize registry, either as element sequences (IAsArray) or as conversion through another type
 * (IAsType). The wrappers built here look element and target types up in the registry on each
 * call; deserialization either returns a new object (DeserializeNew) or fills an existing one
 * (DeserializeExist), and either delegate may be null.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;


namespace zaldarel.Serialization
{
    public class Binary
    {
        /// <summary>
        /// Binds a target type and a stream so an IAsType descriptor that requires an initialized
        /// instance can be handed a callback. Invoking that callback with a ref object fills that
        /// object in place from the stream, using the registry entry for Type.
        /// </summary>
        public class DeserializeExistMember
        {
            public System.Type Type;
            public System.IO.Stream Stream;

            public DeserializeExistMember(System.Type Type, System.IO.Stream Stream)
            {
                this.Type = Type;
                this.Stream = Stream;
            }

            /// <summary>
            /// Each read creates a new delegate bound to this instance, so the Type and Stream
            /// values in effect when the callback runs are the ones used.
            /// </summary>
            public Serialize.DFromInitialized FromInitialized => DeserializeExistSingle;

            public void DeserializeExistSingle(ref object o) => Binary.Serializer[Type].DeserializeExist(Stream, ref o);
        }

        /// <summary>
        /// Handed to IAsArray descriptors as the per-element reader: each call reads the next value
        /// of the requested type from the shared stream. The caller must therefore request elements
        /// in the order they were written.
        /// </summary>
        public class ElementDeserializer : IElementDeserializer
        {
            public System.IO.Stream Stream;
            public ElementDeserializer(System.IO.Stream Stream) => this.Stream = Stream;
            void IElementDeserializer.DeserializeExist(System.Type type, ref object o) => Binary.Serializer[type].DeserializeExist(Stream, ref o);
            object IElementDeserializer.DeserializeNew(System.Type type) => Binary.Serializer[type].DeserializeNew(Stream);
        }

        /// <summary>
        /// Wraps an IAsArray descriptor that can fill an existing instance. The base constructor
        /// still sets up SerializeFunc and DeserializeNew; this class adds DeserializeExist.
        /// </summary>
        public class ExistArray : Binary 
        {
            public Serialize.IAsArray Serializer;
            public override DDeserializeExsit DeserializeExist => _DeserializeExsit;
            public void _DeserializeExsit(System.IO.Stream stream, ref object o)
            {
                // A null marker leaves o untouched rather than setting it to null.
                if (Serializer.Nullable && Binary.ReadNull(stream)) return;
                int Count;
                // This mirrors the writer in the IAsArray constructor: a length prefix is present
                // unless the descriptor has a fixed Count and no CountByInstance.
                if (Serializer.CountByInstance != null || Serializer.Count == null) Count = ReadCount(stream);
                else Count = Serializer.Count();
                var ElementDeserializer = new ElementDeserializer(stream);
                // The enumerator yields the same ElementDeserializer Count times, so a count of 3
                // gives three MoveNext steps over one reader; the descriptor reads one element per
                // step from the stream position left by the previous step.
                var enumrator = Extension.Range(Count).Select(i => ElementDeserializer).GetEnumerator();
                Serializer.DeserializeExist(enumrator, ref o);
            }
            public ExistArray(Serialize.IAsArray Serializer) : base(Serializer) => this.Serializer = Serializer;
        }

        /// <summary>
        /// Wraps an IAsType descriptor that can fill an existing instance. The constructor picks
        /// the fill strategy once, according to RequireInitialized.
        /// </summary>
        public class ExistType : Binary 
        {
            public Serialize.IAsType Serializer;
            /// <summary>
            /// Settable, unlike the base property, so the constructor can store the chosen method.
            /// </summary>
            public override DDeserializeExsit DeserializeExist { get; set; }
            /// <summary>
            /// Reads a fresh value of DeserializeType from the stream and lets the descriptor apply
            /// it to o.
            /// </summary>
            public void _DeserializeExsit( System.IO.Stream stream, ref object o ) => Serializer.DeserializeExist( Binary.Serializer[ Serializer.DeserializeType ].DeserializeNew( stream ), ref o );
            /// <summary>
            /// Passes a callback instead of a value, so the descriptor decides what existing object
            /// is filled from the stream.
            /// </summary>
            public void _DeserializeExsitFromInitialized( System.IO.Stream stream, ref object o ) => Serializer.DeserializeExist( new DeserializeExistMember(Serializer.DeserializeType,stream).FromInitialized, ref o );
            public ExistType(Serialize.IAsType Serializer) : base(Serializer)
            {
                this.Serializer = Serializer;
                DeserializeExist = Serializer.RequireInitialized ? _DeserializeExsitFromInitialized : (DDeserializeExsit)_DeserializeExsit;
            }
        }

        /// <summary>
        /// Holds the raw bytes of a length-prefixed block written by the object serializer below;
        /// conversion to a concrete type is deferred until To is called.
        /// </summary>
        public struct Object : global::zaldarel.Serialize.IObject
        {
            public byte[] Data;
            /// <summary>
            /// Reads the Int32 length prefix and then exactly that many bytes.
            /// </summary>
            public Object(System.IO.Stream Stream) => Data = ReadBlock(Stream);
            /// <summary>
            /// The block carries no type information, so the caller must supply the same type whose
            /// serializer wrote it.
            /// </summary>
            public object To(System.Type tyoe) => Stream.Extension.FromByteStream(Data, tyoe);
            public T To<T>() => (T)To(typeof(T));
            public void To(System.Type tyoe, ref object o) => Stream.Extension.FromByteStream(Data, tyoe, ref o);
        }

        /// <summary>
        /// Writes o to the stream; set by the constructors or by the registry for primitives.
        /// </summary>
        public System.Action<object, System.IO.Stream> SerializeFunc;
        /// <summary>
        /// Null when the type cannot be created from the stream; Deserialize then throws.
        /// </summary>
        public System.Func<System.IO.Stream, object> DeserializeNew;
        public delegate void DDeserializeExsit( System.IO.Stream stream, ref object o );
        /// <summary>
        /// Base instances never support filling an existing object; ExistArray and ExistType
        /// override this.
        /// </summary>
        public virtual DDeserializeExsit DeserializeExist { get => null; set { } }
        public Binary()
        {

        }
        public Binary(System.Action<object,System.IO.Stream> Serialize, System.Func<System.IO.Stream,object> DeserializeNew )
        {
            this.SerializeFunc = Serialize;
            this.DeserializeNew = DeserializeNew;
        }

        public void Serialize(object o, System.IO.Stream s) => SerializeFunc(o, s);
        /// <summary>
        /// Serializes into a memory stream, rewinds it, and returns its whole content.
        /// </summary>
        public byte[] Serialize(object o)
        {
            using (System.IO.Stream stream = new MemoryStream())
            {
                SerializeFunc(o, stream);
                stream.Seek(0, SeekOrigin.Begin);
                return stream.Read();
            }
        }

        public object Deserialize(System.IO.Stream s)
        {
            // The check runs before a stream is touched, so no bytes are consumed on failure.
            if (DeserializeNew == null) throw new System.Exception("zaldarel Binary: The Type Do Not Support DeserializeNew");
            return DeserializeNew(s);
        }
        public void Deserialize(System.IO.Stream s, ref object o)
        {
            if (DeserializeExist == null) throw new System.Exception("zaldarel Binary: The Type Do Not Support DeserializeExist");
            DeserializeExist(s, ref o);
        }
        public object Deserialize(byte[] b)
        {
            if (DeserializeNew == null) throw new System.Exception("zaldarel Binary: The Type Do Not Support DeserializeNew");
            // The stream wraps the given array and is disposed once the value has been read.
            using (System.IO.Stream s = new MemoryStream(b)) 
            {
                return DeserializeNew(s);
            }
        }
        public void Deserialize(byte[] b, ref object o)
        {
            if (DeserializeExist == null) throw new System.Exception("zaldarel Binary: The Type Do Not Support DeserializeExist");
            using (System.IO.Stream s = new MemoryStream(b))
            {
                DeserializeExist(s, ref o);
            }
        }

        /// <summary>
        /// Writes the presence marker: 0 for null, 1 otherwise. The return value tells the caller
        /// whether it should stop, since nothing follows a null marker.
        /// </summary>
        public static bool WriteNull(System.IO.Stream stream, object o)
        {
            if (o == null) { stream.WriteByte(0); return true; }
            else { stream.WriteByte(1); return false; }
        }
        /// <summary>
        /// Reads the marker written by WriteNull. The -1 case is ReadByte's end-of-stream value;
        /// any byte other than 0 or 1 is rejected.
        /// </summary>
        public static bool ReadNull(System.IO.Stream stream)
        {
            var value = stream.ReadByte();
            switch (value)
            {
                case 0: return true;
                case 1: return false;
                case -1: throw new System.Exception("zaldarel Binary IsNull: End Of The Stream");
                default: throw new System.Exception("zaldarel Binary IsNull: Wrong Data");
            }
        }

        /// <summary>
        /// Counts go through the registry's Int32 entry, so they take four bytes, most significant
        /// first; 5 is written as 00 00 00 05.
        /// </summary>
        public static void WriteCount(System.IO.Stream stream, int Count) => Serializer[typeof(int)].SerializeFunc(Count, stream);
        public static int ReadCount(System.IO.Stream stream)
        {
            // A negative value can only come from corrupt input, because counts are written from
            // lengths.
            var count = (int)Serializer[typeof(int)].DeserializeNew(stream);
            if (count < 0) throw new System.Exception("zaldarel Binary ReadCount: Wrong Data");
            return count;
        }
        /// <summary>
        /// Reads a length-prefixed byte block. On a seekable stream the length is checked against
        /// the remaining bytes before reading. For example, a prefix of 10 with 6 bytes left throws
        /// EndOfStreamException.
        /// </summary>
        private static byte[] ReadBlock(System.IO.Stream stream)
        {
            var count = ReadCount(stream);
            if (stream.CanSeek)
            {
                if (count > stream.Length - stream.Position) throw new System.IO.EndOfStreamException();
                return stream.Read(count);
            }
            using (var buffer = new MemoryStream())
            {
                // On a non-seekable stream the read goes through a buffer of at most 81920 bytes.
                // A count of 200000 reads 81920, 81920 and then 36160 bytes, and a count of 0
                // allocates an empty chunk and skips the loop.
                var chunk = new byte[System.Math.Min(count, 81920)];
                while (buffer.Length < count)
                {
                    var n = stream.Read(chunk, 0, (int)System.Math.Min(chunk.Length, count - buffer.Length));
                    // A zero-byte read means the stream ended before the declared length was
                    // reached.
                    if (n <= 0) throw new System.IO.EndOfStreamException();
                    buffer.Write(chunk, 0, n);
                }
                return buffer.ToArray();
            }
        }
        /// <summary>
        /// Builds the serializer for an IAsArray descriptor. The layout is: an optional presence
        /// byte when Nullable, an optional Int32 count, then each element in the format of its own
        /// type.
        /// </summary>
        public Binary(Serialize.IAsArray Serializer)
        {
            this.SerializeFunc = (o, stream) =>
            {
                // WriteNull writes the marker in both cases; only for null does it end the output
                // here.
                if (Serializer.Nullable && WriteNull(stream, o)) return;
                // With CountByInstance the count is written up front and control falls through to
                // the shared loop below, which writes the elements.
                if (Serializer.CountByInstance != null) WriteCount(stream, Serializer.CountByInstance(o));
                else
                if (Serializer.Count == null)  
                {
                    // Without any count source the elements are materialized first so their number
                    // can be written before them.
                    var elements = Serializer.Serialize(o).ToList();
                    WriteCount(stream, elements.Count);
                    foreach (var (eo, type) in elements)
                    {
                        Binary.Serializer[type].Serialize(eo, stream);
                    }
                    return;
                }
                // Reached with a fixed Count (no prefix is written) or after CountByInstance wrote
                // one; each element is written with its own runtime-declared type from the tuple.
                foreach (var (eo, type) in Serializer.Serialize(o))
                {
                    Binary.Serializer[type].Serialize(eo, stream);
                }
            };
            // Stays null when the descriptor can't build a new instance, so Deserialize reports
            // the lack of support.
            this.DeserializeNew = Serializer.DeserializeNew == null
               ? null : new System.Func<System.IO.Stream, object>(stream => 
                {
                    if (Serializer.Nullable && ReadNull(stream)) return null;
                   int Count;
                   // This reads the count prefix when CountByInstance is set or there is no fixed
                   // Count, which must match what the writer produced.
                   if (Serializer.CountByInstance != null || Serializer.Count == null) Count = ReadCount(stream); else Count = Serializer.Count();
                    // One reader is shared by all steps, so reading an element advances the stream
                    // for the next one.
                    var ElementDeserializer = new ElementDeserializer(stream);
                    var enumrator = Extension.Range(Count).Select(i => ElementDeserializer).GetEnumerator();
                    return Serializer.DeserializeNew(enumrator);
                });
        }

        /// <summary>
        /// Builds the serializer for an IAsType descriptor: the value is converted to
        /// DeserializeType and written in that type's format. Reading is the reverse, via that
        /// type's serializer or, when RequireInitialized, through a DeserializeExistMember
        /// callback.
        /// </summary>
        public Binary(Serialize.IAsType Serializer)
        {
            this.SerializeFunc = (o, stream) => Binary.Serializer[Serializer.DeserializeType].Serialize(Serializer.Serialize(o), stream);
            // Null when the descriptor has no DeserializeNew. Otherwise RequireInitialized selects
            // between passing a callback and passing an already-read value.
            this.DeserializeNew = Serializer.DeserializeNew == null
                ? null : Serializer.RequireInitialized ? new System.Func<System.IO.Stream, object>(stream => Serializer.DeserializeNew(new DeserializeExistMember(Serializer.DeserializeType,stream).FromInitialized))
                : new System.Func<System.IO.Stream, object>(stream => Serializer.DeserializeNew(Binary.Serializer[Serializer.DeserializeType].DeserializeNew(stream)));
        }

        /// <summary>
        /// Registry of Binary instances keyed by type. Lookups create and cache an entry on first
        /// use.
        /// </summary>
        public class CSerializer 
        {
            private Dictionary<System.Type, Binary> Serializer = new Dictionary<System.Type, Binary>();
                /// <summary>
                /// Dictionary.Add throws if the type is already present.
                /// </summary>
                private Binary Add(System.Type type, Binary serializer)
                {
                    Serializer.Add(type, serializer);
                    return serializer;
                }
            
            /// <summary>
            /// Returns the cached entry or builds one. Primitives are chosen by TypeCode, some
            /// exact types come next, and everything else is derived from the Serialize registry's
            /// descriptor.
            /// </summary>
            public Binary this[System.Type type]
            {
                get
                {
                      if (Serializer.ContainsKey(type)) return Serializer[type];
                      switch (System.Type.GetTypeCode(type))
                      {
                          // A byte is written as itself; reading past the end throws instead of
                          // returning -1.
                          case System.TypeCode.Byte: return Add(type, new Binary(
                              (o, stream) => stream.WriteByte((byte)o),
                              (stream) => 
                              {
                                  var rt = stream.ReadByte();
                                  if (rt == -1) throw new System.IO.EndOfStreamException();
                                  return (byte)rt;
                              } ));
                          // Only 0 and 1 are accepted on read, matching what the writer emits.
                          case System.TypeCode.Boolean: return Add(type, new Binary(
                              (o, stream) => stream.WriteByte((bool)o ?(byte) 1 : (byte)0),
                              (stream) => 
                              {
                                  var v = stream.ReadByte();
                                  switch (v)
                                  {
                                      case 0: return false;
                                      case 1: return true;
                                      default: throw new System.Exception("zaldarel Binary DeserializeNew System.Boolean: Wrong Data");
                                  }
                              } ));
                          // Char bytes are not reversed, so their order follows the host's byte
                          // order.
                          case System.TypeCode.Char: return Add(type, new Binary(
                              (o, stream) => Extension.Write(stream, System.BitConverter.GetBytes((char)o)),
                              (stream) => System.BitConverter.ToChar(stream.Read(2), 0)));
                          // On little-endian hosts BitConverter gives the least significant byte
                          // first, so the bytes are reversed. Either way the stream carries the
                          // most significant byte first, and the same pattern repeats for every
                          // numeric type below.
                          case System.TypeCode.Double: if (System.BitConverter.IsLittleEndian) return Add(type, new Binary(
                              (o, stream) => Extension.Write(stream, System.BitConverter.GetBytes((double)o).Reverse()),
                              (stream) => System.BitConverter.ToDouble(stream.Read(8).Reverse().ToArray(),0)));
                              else return Add(type, new Binary(
                              (o, stream) => Extension.Write(stream, System.BitConverter.GetBytes((double)o)),
                              (stream) => System.BitConverter.ToDouble(stream.Read(8), 0)));
                          case System.TypeCode.Single: if (System.BitConverter.IsLittleEndian) return Add(type, new Binary(
                              (o, stream) => Extension.Write(stream, System.BitConverter.GetBytes((float)o).Reverse()),
                              (stream) => System.BitConverter.ToSingle(stream.Read(4).Reverse().ToArray(), 0)));
                              else return Add(type, new Binary(
                              (o, stream) => Extension.Write(stream, System.BitConverter.GetBytes((float)o)),
                              (stream) => System.BitConverter.ToSingle(stream.Read(4), 0)));
                          case System.TypeCode.Int64: if (System.BitConverter.IsLittleEndian) return Add(type, new Binary(
                              (o, stream) => Extension.Write(stream, System.BitConverter.GetBytes((long)o).Reverse()),
                              (stream) => System.BitConverter.ToInt64(stream.Read(8).Reverse().ToArray(), 0)));
                              else return Add(type, new Binary(
                              (o, stream) => Extension.Write(stream, System.BitConverter.GetBytes((long)o)),
                              (stream) => System.BitConverter.ToInt64(stream.Read(8), 0)));
                          // Example: int 258 gives 02 01 00 00 from BitConverter on a
                          // little-endian host, and the reversal writes 00 00 01 02.
                          case System.TypeCode.Int32: if (System.BitConverter.IsLittleEndian) return Add(type, new Binary(
                              (o, stream) => Extension.Write(stream, System.BitConverter.GetBytes((int)o).Reverse()),
                              (stream) => System.BitConverter.ToInt32(stream.Read(4).Reverse().ToArray(), 0)));
                              else return Add(type, new Binary(
                              (o, stream) => Extension.Write(stream, System.BitConverter.GetBytes((int)o)),
                              (stream) => System.BitConverter.ToInt32(stream.Read(4), 0)));
                          case System.TypeCode.Int16: if (System.BitConverter.IsLittleEndian) return Add(type, new Binary(
                              (o, stream) => Extension.Write(stream, System.BitConverter.GetBytes((short)o).Reverse()),
                              (stream) => System.BitConverter.ToInt16(stream.Read(2).Reverse().ToArray(), 0)));
                              else return Add(type, new Binary(
                              (o, stream) => Extension.Write(stream, System.BitConverter.GetBytes((short)o)),
                              (stream) => System.BitConverter.ToInt16(stream.Read(2), 0)));
                          case System.TypeCode.UInt64: if (System.BitConverter.IsLittleEndian)return Add(type, new Binary(
                              (o, stream) => Extension.Write(stream, System.BitConverter.GetBytes((ulong)o).Reverse()),
                              (stream) => System.BitConverter.ToUInt64(stream.Read(8).Reverse().ToArray(), 0)));
                              else return Add(type, new Binary(
                              (o, stream) => Extension.Write(stream, System.BitConverter.GetBytes((ulong)o)),
                              (stream) => System.BitConverter.ToUInt64(stream.Read(8), 0)));
                          case System.TypeCode.UInt32: if (System.BitConverter.IsLittleEndian) return Add(type, new Binary(
                              (o, stream) => Extension.Write(stream, System.BitConverter.GetBytes((uint)o).Reverse()),
                              (stream) => System.BitConverter.ToUInt32(stream.Read(4).Reverse().ToArray(), 0)));
                              else return Add(type, new Binary(
                              (o, stream) => Extension.Write(stream, System.BitConverter.GetBytes((uint)o)),
                              (stream) => System.BitConverter.ToUInt32(stream.Read(4), 0)));
                          case System.TypeCode.UInt16: if (System.BitConverter.IsLittleEndian) return Add(type, new Binary(
                              (o, stream) => Extension.Write(stream, System.BitConverter.GetBytes((ushort)o).Reverse()),
                              (stream) => System.BitConverter.ToUInt16(stream.Read(2).Reverse().ToArray(), 0)));
                              else return Add(type, new Binary(
                              (o, stream) => Extension.Write(stream, System.BitConverter.GetBytes((ushort)o)),
                              (stream) => System.BitConverter.ToUInt16(stream.Read(2), 0)));
                          // The count is the UTF-8 byte length, not the character length, so "é"
                          // writes a count of 2.
                          case System.TypeCode.String: return Add(type, new Binary(
                              (o, stream) =>
                              {
                                  if (WriteNull(stream, o)) return;
                                  var Bytes = System.Text.Encoding.UTF8.GetBytes((string)o);
                                  WriteCount(stream, Bytes.Length);
                                  Extension.Write(stream, Bytes);
                              },
                              (stream) =>
                              {
                                  if (ReadNull(stream)) return null;
                                  return System.Text.Encoding.UTF8.GetString(ReadBlock(stream));
                              } ));
                          default:
                              // Same layout as string, but the payload is copied as is.
                              if (type == typeof(byte[])) return Add(type, new Binary(
                              (o, stream) =>
                              {
                                  if (WriteNull(stream, o)) return;
                                  var Bytes = (byte[])o;
                                  WriteCount(stream, Bytes.Length);
                                  Extension.Write(stream, Bytes);
                              },
                              (stream) =>
                              {
                                  if (ReadNull(stream)) return null;
                                  return ReadBlock(stream);
                              }));
                              else if (type == typeof(object) || type == typeof(global::zaldarel.Serialize.Object)) return Add(type, new Binary(
                                (o, stream) =>
                                {
                                    // Writes a four-byte placeholder length, then serializes o
                                    // with the serializer for its runtime type. It then seeks back
                                    // and patches in the number of bytes added. This needs a
                                    // seekable stream, and it measures growth of stream.Length, so
                                    // the payload must be appended at the end.
                                    stream.Flush();
                                    var Position1 = stream.Position;
                                    WriteCount(stream, 0);
                                    var Length1 = stream.Length;
                                    Binary.Serializer[o.GetType()].Serialize(o, stream);
                                    stream.Position = Position1;
                                    WriteCount(stream, (int)(stream.Length - Length1));
                                    // Leaves the position after the payload so later writes append
                                    // rather than overwrite.
                                    stream.Position = stream.Length;
                                },
                                (stream) => new Object(stream)));
                              else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(System.Nullable<>))
                              { 

                                  // A Nullable<T> is written as a presence byte followed by the T
                                  // value.
                                  var NoneNullableType = type.GetGenericArguments()[0];
                                  return Add(type, new Binary(
                                      (o, stream) =>
                                      {
                                          if (!WriteNull(stream, o)) Binary.Serializer[NoneNullableType].SerializeFunc(o, stream);
                                      },
                                      (stream) =>
                                      {
                                          if (ReadNull(stream)) return null;
                                          else return  Binary.Serializer[NoneNullableType].DeserializeNew(stream);
                                      }));
                              }
                              else if (type == typeof(System.ValueTuple<IElementDeserializer, IElementDeserializer>)) return Add(type, new Binary(
                                  (o, stream) =>
                                  {
                                      // This entry exists only for reading; writing it throws.
                                      throw new System.NotSupportedException();
                                  },
                                  (stream) =>
                                  {
                                      // Both tuple slots refer to one reader on the stream, so
                                      // whatever reads through them consumes the stream in
                                      // sequence.
                                      IElementDeserializer v = new ElementDeserializer(stream);
                                      return (v, v);
                                  }));
                              else if (type == typeof(System.ValueTuple<string, IElementDeserializer>)) return Add(type, new Binary(
                                 (o, stream) =>
                                 {
                                     // This entry exists only for reading; writing it throws.
                                     throw new System.NotSupportedException();
                                 },
                                 (stream) =>
                                 {
                                     IElementDeserializer v = new ElementDeserializer(stream);
                                     // The string is read immediately, before the reader for the
                                     // remaining value is returned.
                                     return ((string)Binary.Serializer[typeof(string)].DeserializeNew(stream), v);
                                 }));
                              else
                              {
                                  // Any other type needs a descriptor from the Serialize registry.
                                  // An IAsArray is wrapped directly, and ExistArray is used only
                                  // when it supports filling an existing instance.
                                  var serializer = global::zaldarel.Serialization.Serialize.Serializer[type];
                                  if (serializer is Serialize.IAsArray) 
                                      return Add(type, ((Serialize.IAsArray)serializer).DeserializeExist == null ? new Binary((Serialize.IAsArray)serializer) : new ExistArray((Serialize.IAsArray)serializer) );
                                  if (serializer is Serialize.IAsType)
                                  {
                                      var Serializer = (Serialize.IAsType)serializer;
                                      // A descriptor with no Serialize function but a
                                      // DeserializeType makes this type share the target type's
                                      // registry entry, so both keys map to one instance.
                                      if (Serializer.Serialize == null && Serializer.DeserializeType != null) return Add(type, Binary.Serializer[Serializer.DeserializeType]);
                                      return Add(type, Serializer.DeserializeExist == null ? new Binary(Serializer) : new ExistType(Serializer));
                                  }
                                  // Reached when the descriptor is neither IAsArray nor IAsType.
                                  throw new System.Exception("zaldarel Binary: Cannot Auto Generate Serializer");
                              }
                      }
                }
                set
                {
                    // Replaces or adds an entry. Wrappers look element types up on each call, so a
                    // replacement changes their later behavior, but an aliased entry keeps the
                    // instance it captured.
                    if (Serializer.ContainsKey(type)) Serializer[type] = value;
                    else Serializer.Add(type,value);
                }
            }
        }
        /// <summary>
        /// Shared by all instances; every composite serializer resolves nested types through this
        /// registry.
        /// </summary>
        public static CSerializer Serializer = new CSerializer();

    }
}
