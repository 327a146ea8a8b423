/*
 * Converts objects to and from JSON text by looking up a per-type Json converter, which is a pair
 * of delegates: one writes a value to an IStringWriter at an indent level, and one builds a value
 * from an IStringReader. A shared CSerializer cache creates converters on demand. Primitive type
 * codes get hand-written converters; other types are adapted from the array, dictionary,
 * string-keyed dictionary or type-conversion strategy that Serialize.Serializer returns. Writing
 * recurses through the cache for each element, key and value. Reading works on one shared
 * character reader that the Reader helpers advance in place, so lazily handed-out elements must be
 * consumed or skipped in order before the next one is requested.
 */
using zaldarel.Serialization;
using static zaldarel.Serialization.Serialize;
using zaldarel.Stream;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;

namespace zaldarel.Serialization
{
	/// <summary>
	/// One converter for one type: SerializeFunc writes, DeserializeNew builds a new value, and
	/// DeserializeExist, when a subclass supplies it, fills an existing object.
	/// </summary>
	public class Json
	{
		/// <summary>
		/// Indent value that selects compact output, with no spaces or line breaks. Non-negative
		/// values are the tab depth of the current line; the public Serialize methods start at 0
		/// when indenting is requested.
		/// </summary>
		public static readonly int NoIndent = -1;
		/// <summary>
		/// Process-wide cache of converters keyed by type. Every nested element, key and value is
		/// written and read through this instance, so an entry set here changes all output that
		/// reaches that type.
		/// </summary>
		public static CSerializer Serializer = new CSerializer();

		public delegate void DDeserializeExsit(IStringReader stream, ref object o);
		/// <summary>
		/// Writes a value; the int is the current indent depth or NoIndent. Element writers get the
		/// same value in compact mode and indent + 1 when their container breaks lines.
		/// </summary>
		public Action<object, IStringWriter, int> SerializeFunc;
		/// <summary>
		/// Builds a value from a reader that is already on the value's first character (after a
		/// MoveNext), and must leave the reader just past the value. Null when the type cannot be
		/// built new.
		/// </summary>
		public Func<IStringReader, object> DeserializeNew;
		/// <summary>
		/// The base class always reports null and ignores assignment. Deserialize into an existing
		/// object therefore throws unless a subclass (ExistArray, ExistDictionary,
		/// ExistStringDictionary, ExistType) overrides this.
		/// </summary>
		public virtual DDeserializeExsit DeserializeExist { get => null; set { } }

		private void Serialize( object o, System.IO.StreamWriter s, bool Indent = false )
		{
			var stream = new StringWriter.ToStream(s);
			// Indent true starts at depth 0; false selects NoIndent for compact output.
			SerializeFunc(o, stream, Indent ? 0 : NoIndent);
		}
		public void Serialize( object o, System.IO.Stream s, bool Indent = false )
		{
			// Disposing the StreamWriter flushes it and also closes the caller's stream s.
			using ( var w = new System.IO.StreamWriter(s) )
			{
				Serialize(o, w, Indent);
			}
		}
		public string Serialize( object o, bool Indent = false )
		{
			// With a null target the writer collects the text itself, and Value returns it once
			// SerializeFunc has written the whole tree.
			var stream = new StringWriter.ToStream(null);
			SerializeFunc(o, stream, Indent ? 0 : NoIndent);
			return stream.Value;
		}

		public object Deserialize( System.IO.Stream stream )
		{
			if ( DeserializeNew == null )
				throw new Exception("zaldarel Binary: The Type Do Not Support DeserializeNew");
			if ( stream == null )
				throw new Exception("zaldarel Binary: Stream Is Null");

			var s = new StringReader.FromStream(stream);
			// MoveNext loads the first character. An empty stream returns null rather than
			// reaching DeserializeNew with no current character.
			if ( !s.MoveNext() )
				return null;
			return DeserializeNew(s);
		}
		public void Deserialize( System.IO.Stream stream, ref object o )
		{
			if ( DeserializeExist==null )
				throw new Exception("zaldarel Binary: The Type Do Not Support DeserializeExist");
			if ( stream == null )
				throw new Exception("zaldarel Binary: Stream Is Null");

			var s = new StringReader.FromStream(stream);
			// An empty stream leaves o untouched.
			if ( !s.MoveNext() )
				return;
			DeserializeExist(s, ref o);
		}
		public object Deserialize( string b )
		{
			if ( DeserializeNew == null )
				throw new Exception("zaldarel Binary: The Type Do Not Support DeserializeNew");
			// Null or empty text returns null before any parsing, so an empty string never reaches
			// the reader.
			if ( b == null || b.Length == 0 )
				return null;
			
			var s = new StringReader.FromString(b);
			// The text is known to be non-empty here, so the MoveNext result is not checked; the
			// call only loads the first character.
			s.MoveNext();
			return DeserializeNew(s);
		}
		public void Deserialize( string b, ref object o )
		{
			if ( DeserializeExist == null )
				throw new Exception("zaldarel Binary: The Type Do Not Support DeserializeExist");
			if ( b == null || b.Length == 0 )
				return;
			
			var s = new StringReader.FromString(b);
			s.MoveNext();
			DeserializeExist(s, ref o);
		}

		public Json() { }

		/// <summary>
		/// Used for leaf types: both delegates are given directly, and DeserializeExist stays
		/// unsupported.
		/// </summary>
		public Json( Action<object, IStringWriter, int> Serialize, Func<IStringReader, object> DeserializeNew )
		{
			SerializeFunc = Serialize;
			this.DeserializeNew = DeserializeNew;
		}
		/// <summary>
		/// Builds a line break followed by one tab per level; for example, indent 2 gives CR LF and
		/// then two tabs. Indent 0 or NoIndent (-1) gives just the line break.
		/// </summary>
		private static string IndentToJson( int indent )
		{
			var Indent = "\r\n";
			for ( int i = 0; i < indent; i++ )
				Indent += "\t";
			return Indent;
		}

		/// <summary>
		/// Chooses between keeping the elements on one line (false) and putting each on its own
		/// line (true). A Count function that reports at most one element forces one line.
		/// Otherwise the result is true only when there are at least two elements and at least one
		/// has a type whose TypeCode is Object, which covers arrays and non-primitive classes and
		/// structs. Numbers and strings have their own type codes, so three ints stay as [1, 2, 3],
		/// while two nested lists break into lines.
		/// </summary>
		public bool DoIndent( IAsArray Serializer, List<(object o, Type type)> list )
		{
			if ( Serializer.Count != null && Serializer.Count() <= 1 )
				return false;
			var v = false;
			if ( list.Count > 1 )
				foreach ( var element in list )
				{
					var type = element.type;
					if ( Type.GetTypeCode(type) == TypeCode.Object )
					{
						v = true;
						break;
					}
				}
			return v;
		}
		/// <summary>
		/// Adapts an array-like strategy. Serializer.Serialize lists each element together with the
		/// type to write it as, and Serializer.DeserializeNew pulls elements one at a time from an
		/// enumerator of ElementDeserializer.
		/// </summary>
		public Json( IAsArray Serializer )
		{
			SerializeFunc = new Action<object, IStringWriter, int>(( o, stream, indent ) => {
				// For nullable strategies, a null object is written as the bare token null and
				// nothing else.
				if ( Serializer.Nullable && WriteNull(stream, o) )
					return;
				stream.Write('[');
				if ( indent == NoIndent )
				{
					// Compact mode streams elements straight from the strategy without building a
					// list, and separates them with a bare comma.
					var SerializeFunc = Serializer.Serialize(o).GetEnumerator();
					if ( SerializeFunc.MoveNext() )
					{
						// Each element is written with the converter for the type reported beside
						// it, not its runtime type, so that converter decides quoting and nesting.
						Json.Serializer[SerializeFunc.Current.type].SerializeFunc(SerializeFunc.Current.o, stream, indent);
						while ( SerializeFunc.MoveNext() )
						{
							stream.Write(',');
							Json.Serializer[SerializeFunc.Current.type].SerializeFunc(SerializeFunc.Current.o, stream, indent);
						}
					}
					stream.Write(']');
				}
				else
				{
					// Indented output needs the whole element list first, because DoIndent
					// inspects every element type before the first one is written.
					var list = Serializer.Serialize(o).ToList();

					var v = DoIndent(Serializer, list);

					if ( !v )
					{
						var SerializeFunc = list.GetEnumerator();
						if ( SerializeFunc.MoveNext() )
						{
							Json.Serializer[SerializeFunc.Current.type].SerializeFunc(SerializeFunc.Current.o, stream, indent);
							while ( SerializeFunc.MoveNext() )
							{
								// The single-line indented form uses a comma and a space, and
								// passes the same indent to nested values.
								stream.Write(", ");
								Json.Serializer[SerializeFunc.Current.type].SerializeFunc(SerializeFunc.Current.o, stream, indent);
							}
						}
						stream.Write(']');
					}
					else
					{
						var SerializeFunc = list.GetEnumerator();
						if ( SerializeFunc.MoveNext() )
						{
							// Multi-line form: each element starts on a new line one tab deeper
							// and receives that deeper indent, and the closing bracket returns to
							// the container's own depth. For indent 0 and two int lists, this
							// gives [ then CR LF TAB [1, 2], then CR LF TAB [3, 4], then CR LF ].
							var _indent = indent + 1;
							stream.Write(IndentToJson(_indent));
							Json.Serializer[SerializeFunc.Current.type].SerializeFunc(SerializeFunc.Current.o, stream, _indent);
							while ( SerializeFunc.MoveNext() )
							{
								stream.Write(',');
								stream.Write(IndentToJson(_indent));
								Json.Serializer[SerializeFunc.Current.type].SerializeFunc(SerializeFunc.Current.o, stream, _indent);
							}
							// This is only written when at least one element exists, so an empty
							// list prints [].
							stream.Write(IndentToJson(indent));
						}
						stream.Write(']');
					}
				}
			});

			// Left null when the strategy cannot build new instances, which makes Deserialize
			// throw for this type.
			DeserializeNew = Serializer.DeserializeNew == null ? null :
				new Func<IStringReader, object>(stream => {
					// Null here means the input was the bare token null.
					var list = ReadArray(stream);
					if ( list == null )
						return null;
					// The enumerator is lazy, and each element reader is the same shared reader,
					// advanced by whichever ElementDeserializer the strategy calls. The strategy
					// must therefore consume or skip each element before asking for the next.
					var enu = list.Select(s => new ElementDeserializer(s)).GetEnumerator();
					// The strategy may stop early. The loop below reads and discards every
					// remaining element, so the reader ends past the closing bracket and the
					// parent value can continue.
					var c = Serializer.DeserializeNew(enu);
					// 填充null剩余关键值
					while ( enu.MoveNext() )
						enu.Current.DeserializeNull();
					return c;
				});
		}


		/// <summary>
		/// Same rule as the array version, judged on value types only; key types do not affect the
		/// layout.
		/// </summary>
		public bool DoIndent( IAsDictionary Serializer, List<(object key, Type key_type, object value, Type value_type)> list )
		{
			if ( Serializer.Count != null && Serializer.Count() <= 1 )
				return false;
			var v = false;
			if ( list.Count > 1 )
				foreach ( var element in list )
				{
					var type = element.value_type;
					if ( Type.GetTypeCode(type) == TypeCode.Object )
					{
						v = true;
						break;
					}
				}
			return v;
		}
		/// <summary>
		/// Pairs up a flat sequence of items as key, then value. ArrayFromJsonCollection yields an
		/// item after a comma and after a colon alike, so both {"a":1,"b":2} and ["a",1,"b",2]
		/// arrive as a, 1, b, 2. The KeyDeserializer reads the key and then calls the enumerator's
		/// MoveNext to step over the separator, which leaves the shared reader on the value for the
		/// ElementDeserializer. The next loop turn steps over the comma to the following key.
		/// </summary>
		public IEnumerator<(IElementDeserializer key, IElementDeserializer value)> DeserializeMembers( IEnumerable<IStringReader> readJson )
		{
			var objs = readJson.GetEnumerator();
			while ( objs.MoveNext() ) yield return (
				new KeyDeserializer(objs.Current, objs.MoveNext),
				new ElementDeserializer(objs.Current)
			);
		}
		/// <summary>
		/// Adapts a dictionary strategy whose keys may be of any type. Keys are always written
		/// inside quotes, since JSON object names are strings.
		/// </summary>
		public Json( IAsDictionary Serializer )
		{
			SerializeFunc = new Action<object, IStringWriter, int>(( o, stream, indent ) => {
				if ( Serializer.Nullable && WriteNull(stream, o) )
					return;
				// Escaping wrapper used only for non-string keys. Their converter writes into it
				// between an outer pair of quotes, so any quote the key converter writes itself
				// gets escaped; an int key 5 becomes "5".
				var _stream = new Json.Writer.JsonToStream(stream);
				stream.Write('{');
				if ( indent == NoIndent )
				{
					var SerializeFunc = Serializer.Serialize(o).GetEnumerator();
					if ( SerializeFunc.MoveNext() )
					{
						// String keys go through the string converter, which adds its own quotes
						// and escapes.
						if ( SerializeFunc.Current.key_type == typeof(string) )
							Json.Serializer[SerializeFunc.Current.key_type].SerializeFunc(SerializeFunc.Current.key, stream, NoIndent);
						else
						{
							stream.Write('"');
							Json.Serializer[SerializeFunc.Current.key_type].SerializeFunc(SerializeFunc.Current.key, _stream, NoIndent);
							stream.Write('"');
						}
						stream.Write(':');
						Json.Serializer[SerializeFunc.Current.value_type].SerializeFunc(SerializeFunc.Current.value, stream, indent);
						while ( SerializeFunc.MoveNext() )
						{
							stream.Write(',');
							if ( SerializeFunc.Current.key_type == typeof(string) )
								Json.Serializer[SerializeFunc.Current.key_type].SerializeFunc(SerializeFunc.Current.key, stream, NoIndent);
							else
							{
								stream.Write('"');
								Json.Serializer[SerializeFunc.Current.key_type].SerializeFunc(SerializeFunc.Current.key, _stream, NoIndent);
								stream.Write('"');
							}
							stream.Write(':');
							Json.Serializer[SerializeFunc.Current.value_type].SerializeFunc(SerializeFunc.Current.value, stream, indent);
						}
					}
					stream.Write('}');
				}
				else
				{
					var list = Serializer.Serialize(o).ToList();

					var v = DoIndent(Serializer, list);

					if ( !v )
					{
						var SerializeFunc = list.GetEnumerator();
						if ( SerializeFunc.MoveNext() )
						{
							if ( SerializeFunc.Current.key_type == typeof(string) )
								Json.Serializer[SerializeFunc.Current.key_type].SerializeFunc(SerializeFunc.Current.key, stream, NoIndent);
							else
							{
								stream.Write('"');
								Json.Serializer[SerializeFunc.Current.key_type].SerializeFunc(SerializeFunc.Current.key, _stream, NoIndent);
								stream.Write('"');
							}
							// The indented form puts a space after the colon. Keys are always
							// written with NoIndent so they stay on one line.
							stream.Write(": ");
							Json.Serializer[SerializeFunc.Current.value_type].SerializeFunc(SerializeFunc.Current.value, stream, indent);
							while ( SerializeFunc.MoveNext() )
							{
								stream.Write(", ");
								if ( SerializeFunc.Current.key_type == typeof(string) )
									Json.Serializer[SerializeFunc.Current.key_type].SerializeFunc(SerializeFunc.Current.key, stream, NoIndent);
								else
								{
									stream.Write('"');
									Json.Serializer[SerializeFunc.Current.key_type].SerializeFunc(SerializeFunc.Current.key, _stream, NoIndent);
									stream.Write('"');
								}
								stream.Write(": ");
								Json.Serializer[SerializeFunc.Current.value_type].SerializeFunc(SerializeFunc.Current.value, stream, indent);
							}
						}
						stream.Write('}');
					}
					else
					{
						var SerializeFunc = list.GetEnumerator();
						if ( SerializeFunc.MoveNext() )
						{
							// Same multi-line layout as the array case: one entry per line at
							// indent + 1, with the closing brace back at indent.
							var _indent = indent + 1;
							stream.Write(IndentToJson(_indent));

							if ( SerializeFunc.Current.key_type == typeof(string) )
								Json.Serializer[SerializeFunc.Current.key_type].SerializeFunc(SerializeFunc.Current.key, stream, NoIndent);
							else
							{
								stream.Write('"');
								Json.Serializer[SerializeFunc.Current.key_type].SerializeFunc(SerializeFunc.Current.key, _stream, NoIndent);
								stream.Write('"');
							}
							stream.Write(": ");
						Json.Serializer[SerializeFunc.Current.value_type].SerializeFunc(SerializeFunc.Current.value, stream, _indent);
							while ( SerializeFunc.MoveNext() )
							{
								stream.Write(',');
								stream.Write(IndentToJson(_indent));
								if ( SerializeFunc.Current.key_type == typeof(string) )
									Json.Serializer[SerializeFunc.Current.key_type].SerializeFunc(SerializeFunc.Current.key, stream, NoIndent);
								else
								{
									stream.Write('"');
									Json.Serializer[SerializeFunc.Current.key_type].SerializeFunc(SerializeFunc.Current.key, _stream, NoIndent);
									stream.Write('"');
								}
								stream.Write(": ");
								Json.Serializer[SerializeFunc.Current.value_type].SerializeFunc(SerializeFunc.Current.value, stream, _indent);
							}
							stream.Write(IndentToJson(indent));
						}
						stream.Write('}');
					}
				}
			});
			DeserializeNew = Serializer.DeserializeNew == null ? null :
				new Func<IStringReader, object>(stream => {
					var list = ReadArray(stream);
					if ( list == null )
						return null;
					// Reads the object or array as a flat item sequence and pairs the items
					// through DeserializeMembers. Pairs the strategy leaves unread are skipped
					// afterwards, so the reader ends past the closing bracket.
					var enu = DeserializeMembers(list);
					var c = Serializer.DeserializeNew(enu);
					// 填充null剩余关键值
					while ( enu.MoveNext() )
					{
						((KeyDeserializer)enu.Current.key).DeserializeNull();
						((ElementDeserializer)enu.Current.value).DeserializeNull();
					}
					return c;
				});
		}

		/// <summary>
		/// Same rule as the other overloads, judged on the value type held in Item3.
		/// </summary>
		public bool DoIndent( IAsStringDictionary Serializer, List<(string key, object o, Type)> list )
		{
			if ( Serializer.Count != null && Serializer.Count() <= 1 )
				return false;
			var v = false;
			if ( list.Count > 1 )
				foreach ( var element in list )
				{
					var type = element.Item3;
					if ( Type.GetTypeCode(type) == TypeCode.Object )
					{
						v = true;
						break;
					}
				}
			return v;
		}
		/// <summary>
		/// Adapts a strategy whose keys are already strings. Keys are always written by the string
		/// converter with NoIndent, and values by the converter for the type in Item3.
		/// </summary>
		public Json( IAsStringDictionary Serializer )
		{
			SerializeFunc = new Action<object, IStringWriter, int>(( o, stream, indent ) => {
				if ( Serializer.Nullable && WriteNull(stream, o) )
					return;
				stream.Write('{');
				if ( indent == NoIndent )
				{
					var SerializeFunc = Serializer.Serialize(o).GetEnumerator();
					if ( SerializeFunc.MoveNext() )
					{
						Json.Serializer[typeof(string)].SerializeFunc(SerializeFunc.Current.key, stream, NoIndent);
						stream.Write(':');
						Json.Serializer[SerializeFunc.Current.Item3].SerializeFunc(SerializeFunc.Current.o, stream, indent);
						while ( SerializeFunc.MoveNext() )
						{
							stream.Write(',');
							Json.Serializer[typeof(string)].SerializeFunc(SerializeFunc.Current.key, stream, NoIndent);
							stream.Write(':');
							Json.Serializer[SerializeFunc.Current.Item3].SerializeFunc(SerializeFunc.Current.o, stream, indent);
						}
					}
					stream.Write('}');
				}
				else
				{
					var list = Serializer.Serialize(o).ToList();

					var v = DoIndent(Serializer, list);

					if ( !v )
					{
						var SerializeFunc = list.GetEnumerator();
						if ( SerializeFunc.MoveNext() )
						{
							Json.Serializer[typeof(string)].SerializeFunc(SerializeFunc.Current.key, stream, NoIndent);
							stream.Write(": ");
							Json.Serializer[SerializeFunc.Current.Item3].SerializeFunc(SerializeFunc.Current.o, stream, indent);
							while ( SerializeFunc.MoveNext() )
							{
								stream.Write(", ");
								Json.Serializer[typeof(string)].SerializeFunc(SerializeFunc.Current.key, stream, NoIndent);
								stream.Write(": ");
								Json.Serializer[SerializeFunc.Current.Item3].SerializeFunc(SerializeFunc.Current.o, stream, indent);
							}
						}
						stream.Write('}');
					}
					else
					{
						var SerializeFunc = list.GetEnumerator();
						if ( SerializeFunc.MoveNext() )
						{
							var _indent = indent + 1;
							stream.Write(IndentToJson(_indent));
							Json.Serializer[typeof(string)].SerializeFunc(SerializeFunc.Current.key, stream, NoIndent);
							stream.Write(": ");
							Json.Serializer[SerializeFunc.Current.Item3].SerializeFunc(SerializeFunc.Current.o, stream, _indent);
							while ( SerializeFunc.MoveNext() )
							{
								stream.Write(',');
								stream.Write(IndentToJson(_indent));
								Json.Serializer[typeof(string)].SerializeFunc(SerializeFunc.Current.key, stream, NoIndent);
								stream.Write(": ");
								Json.Serializer[SerializeFunc.Current.Item3].SerializeFunc(SerializeFunc.Current.o, stream, _indent);
							}
							stream.Write(IndentToJson(indent));
						}
						stream.Write('}');
					}
				}
			});
			DeserializeNew = Serializer.DeserializeNew == null ? null :
				new Func<IStringReader, object>(stream => {
					// ReadStringDictionary yields (name, reader) pairs with each name already read
					// as a string, so only the values need a deserializer.
					var list = ReadStringDictionary(stream);
					if ( list == null )
						return null;
					var enu = list.Select(s => (s.name, (IElementDeserializer)new ElementDeserializer(s.value))).GetEnumerator();
					// Pairs the strategy leaves unread are skipped by the loop below, so the
					// reader finishes past the closing bracket.
					var c = Serializer.DeserializeNew(enu);
					// 填充null剩余关键值
					while ( enu.MoveNext() )
						((ElementDeserializer)enu.Current.Item2).DeserializeNull();
					return c;
				});
		}

		/// <summary>
		/// Adapts a conversion strategy. Serializer.Serialize turns the object into an intermediate
		/// value, which is written with the converter of DeserializeType. Reading goes the other
		/// way: a DeserializeType value is read and handed to Serializer.DeserializeNew. When
		/// RequireInitialized is set, the strategy instead gets a FromInitialized callback and
		/// passes in an object to fill from the reader.
		/// </summary>
		public Json( IAsType Serializer )
		{
			SerializeFunc = new Action<object, IStringWriter, int>(( o, stream, indent ) => Json.Serializer[Serializer.DeserializeType].SerializeFunc(Serializer.Serialize(o), stream, indent));
			DeserializeNew = Serializer.DeserializeNew == null ? null :
				Serializer.RequireInitialized ? new Func<IStringReader, object>(stream => Serializer.DeserializeNew(new DeserializeExistMember(Serializer.DeserializeType, stream).FromInitialized)):
				new Func<IStringReader, object>(stream => Serializer.DeserializeNew(Json.Serializer[Serializer.DeserializeType].DeserializeNew(stream)));
		}
		
		/// <summary>
		/// Holds a target type and a reader so the read can wait until a conversion strategy
		/// supplies the object to fill; FromInitialized is the callback form of
		/// DeserializeExistSingle. The reader is used when the callback runs, so it must still be
		/// on the value at that point.
		/// </summary>
		public class DeserializeExistMember
		{
			public Type Type;
			public IStringReader Stream;

			public DeserializeExistMember( Type Type, IStringReader Stream )
			{
				this.Type = Type;
				this.Stream = Stream;
			}
			public DFromInitialized FromInitialized { get => DeserializeExistSingle; }
			public void DeserializeExistSingle(ref object o)
				=> Json.Serializer[Type].DeserializeExist(Stream, ref o);
		}
		
		/// <summary>
		/// Chooses the reading mode from the first non-space character. Any opening bracket gives a
		/// lazy sequence of element readers. A quoted string is unescaped and its contents parsed
		/// as an array in turn, so [1,2] inside quotes yields 1 and 2. A bare null in any letter
		/// case gives null, and any other bare token throws.
		/// </summary>
		public static IEnumerable<IStringReader> ReadArray( IStringReader c )
		{
			Reader.SkipSpace(c);
			switch ( c.Current )
			{
				#region
				case '{':
				case '(':
				case '[':
					return Reader.ArrayFromJsonCollection(c);
				case '"':
					return Reader.ArrayFromJsonString(c);
				#endregion
				default:
					var str = Reader.StringFromJsonObject(c);
					if ( str.ToLower() == "null" )
						return null;
					throw new Exception("zaldarel ReadArray Cannot Cast Object To Array");
			}
		}
		/// <summary>
		/// Skips exactly one value of any shape without building it, leaving the reader on the
		/// following separator or closing bracket. It is used to drain elements a strategy did not
		/// consume.
		/// </summary>
		public static void ReadNull( IStringReader c )
		{
			Reader.SkipSpace(c);
			switch ( c.Current )
			{
				#region
				case '{':
				case '(':
				case '[':
					Reader.NullFromJsonCollection(c);
					break;
				case '"':
					Reader.NullFromJsonString(c);
					break;
				#endregion
				default:
					Reader.NullFromJsonObject(c);
					break;
			}
		}
		/// <summary>
		/// Same dispatch as ReadArray, but yields (name, value reader) pairs.
		/// </summary>
		public static IEnumerable<(string name, IStringReader value)> ReadStringDictionary( IStringReader c )
		{
			Reader.SkipSpace(c);
			switch ( c.Current )
			{
				#region
				case '{':
				case '(':
				case '[':
					return Reader.StringDictionaryFromJsonCollection(c);
				case '"':
					return Reader.StringDictionaryFromJsonString(c);
				#endregion
				default:
					var str = Reader.StringFromJsonObject(c);
					if ( str.ToLower() == "null" )
						return null;
					throw new Exception("zaldarel ReadArray Cannot Cast Object To Array");
			}
		}

		/// <summary>
		/// Returns a value's text without interpreting it. A quoted string comes back unescaped and
		/// without its quotes. A collection or bare token is skipped, and what comes back is the
		/// text the reader recorded while skipping it.
		/// </summary>
		public static string ReadStringWithoutCheckingNull( IStringReader c )
		{
			Reader.SkipSpace(c);
			switch ( c.Current )
			{
				#region
				case '{':
				case '(':
				case '[':
					c.Record();
					Reader.NullFromJsonCollection(c);
					break;
				case '"':
					return Reader.StringFromJsonString(c);
				#endregion
				default:
					c.Record();
					Reader.NullFromJsonObject(c);
					break;
			}
			return c.Recorded;
		}
		/// <summary>
		/// Only a bare null is treated as null here; a quoted "null" comes back as the text null.
		/// </summary>
		public static string ReadString( IStringReader c )
		{
			Reader.SkipSpace(c);
			// The quote has to be checked before the read, because ReadStringWithoutCheckingNull
			// moves past it.
			var quoted = c.Current == '"';
			var str = ReadStringWithoutCheckingNull(c);
			if ( !quoted && str.Length == 4 && str.ToLower() == "null" )
				return null;
			return str;
		}
		/// <summary>
		/// For a null object, writes the bare token null and returns true so the caller writes
		/// nothing more. Otherwise it writes nothing and returns false.
		/// </summary>
		public static bool WriteNull( IStringWriter stream, object o )
		{
			if(o == null)
			{
				stream.Write("null");
				return true;
			}
			return false;
		}

		/// <summary>
		/// Hands one element's reader to a strategy, which picks the type to read it as;
		/// DeserializeNull skips the element instead. Each call advances the shared reader past the
		/// element.
		/// </summary>
		public class ElementDeserializer : IElementDeserializer
		{
			public IStringReader Stream;

			public ElementDeserializer(IStringReader Stream) => this.Stream = Stream;
			void IElementDeserializer.DeserializeExist( Type type, ref object o ) => Json.Serializer[type].DeserializeExist(Stream, ref o);
			object IElementDeserializer.DeserializeNew( Type type ) => Json.Serializer[type].DeserializeNew(Stream);
			public void DeserializeNull() => Json.ReadNull(Stream);
		}
		/// <summary>
		/// Reads a key, then calls MoveNext (the owning enumerator's) to step over the separator
		/// onto the value. A key with nothing after it throws: for {"a"}, MoveNext meets the
		/// closing brace and returns false.
		/// </summary>
		public class KeyDeserializer : IElementDeserializer
		{
			public IStringReader Stream;
			public Func<bool> MoveNext;

			public KeyDeserializer( IStringReader Stream, Func<bool> MoveNext )
			{
				this.Stream = Stream;
				this.MoveNext = MoveNext;
			}
			void IElementDeserializer.DeserializeExist( Type type, ref object o )
			{
				Json.Serializer[type].DeserializeExist(Stream, ref o);
				if ( !MoveNext() )
					throw new Exception($"KeyDeserializer: Value Not Exist");
			}

			object IElementDeserializer.DeserializeNew( Type type )
			{
				var r = Json.Serializer[type].DeserializeNew(Stream);
				if ( !MoveNext() )
					throw new Exception($"KeyDeserializer: Value Not Exist");
				return r;
			}
			public void DeserializeNull() => Json.ReadNull(Stream);
		}
		/// <summary>
		/// Reads one element and then runs Action. The ValueTuple converters pass an action that
		/// skips every remaining item, so reading the first pair consumes the whole collection.
		/// </summary>
		public class ElementDeserializerThenAction : IElementDeserializer
		{
			public IStringReader Stream;
			public Action Action;

			public ElementDeserializerThenAction( IStringReader Stream, Action Action )
			{
				this.Stream = Stream;
				this.Action = Action;
			}
			void IElementDeserializer.DeserializeExist( Type type, ref object o )
			{
				Json.Serializer[type].DeserializeExist(Stream, ref o);
				Action();
			}
			object IElementDeserializer.DeserializeNew( Type type )
			{
				var r = Json.Serializer[type].DeserializeNew(Stream);
				Action();
				return r;
			}
			public void DeserializeNull() => Json.ReadNull(Stream);
		}
		
		/// <summary>
		/// Array strategy that can also fill an existing object. DeserializeExist reads elements
		/// into o through the strategy and then skips the ones it left unread; a bare null leaves o
		/// unchanged.
		/// </summary>
		public class ExistArray : Json
		{
			public IAsArray Serializer;

			public override DDeserializeExsit DeserializeExist { get => _DeserializeExsit; }
			public void _DeserializeExsit( IStringReader stream, ref object o )
			{
				var list = ReadArray(stream);
				if ( list == null )
					return;
				var enu = list.Select(s => new ElementDeserializer(s)).GetEnumerator();
				Serializer.DeserializeExist(enu, ref o);
				// 填充null剩余关键值
				while ( enu.MoveNext() )
					enu.Current.DeserializeNull();
			}
			public ExistArray(IAsArray Serializer) : base(Serializer)
			{
				this.Serializer = Serializer;
			}
		}

		/// <summary>
		/// Dictionary version of ExistArray, pairing items through DeserializeMembers.
		/// </summary>
		public class ExistDictionary : Json
		{
			public IAsDictionary Serializer;

			public override DDeserializeExsit DeserializeExist { get => _DeserializeExsit; }
			public void _DeserializeExsit( IStringReader stream, ref object o )
			{
				var list = ReadArray(stream);
				if ( list == null )
					return;
				var enu = DeserializeMembers(list);
				Serializer.DeserializeExist(enu, ref o);
				// 填充null剩余关键值
				while ( enu.MoveNext() )
				{
					((KeyDeserializer)enu.Current.key).DeserializeNull();
					((ElementDeserializer)enu.Current.value).DeserializeNull();
				}
			}

			public ExistDictionary(IAsDictionary Serializer) : base(Serializer)
			{
				this.Serializer = Serializer;
			}
		}
		/// <summary>
		/// String-keyed version of ExistArray; the names come from ReadStringDictionary.
		/// </summary>
		public class ExistStringDictionary : Json
		{
			public IAsStringDictionary Serializer;

			public override DDeserializeExsit DeserializeExist { get => _DeserializeExsit; }
			public void _DeserializeExsit( IStringReader stream, ref object o )
			{
				var list = ReadStringDictionary(stream);
				if ( list == null )
					return;
				var enu = list.Select(s => (s.name, (IElementDeserializer)new ElementDeserializer(s.value))).GetEnumerator();
				Serializer.DeserializeExist(enu, ref o);
				// 填充null剩余关键值
				while ( enu.MoveNext() )
					((ElementDeserializer)enu.Current.Item2).DeserializeNull();
			}

			public ExistStringDictionary(IAsStringDictionary Serializer) : base(Serializer)
			{
				this.Serializer = Serializer;
			}
		}
		/// <summary>
		/// Conversion-strategy version. Here DeserializeExist is a settable property, chosen once
		/// in the constructor from RequireInitialized.
		/// </summary>
		public class ExistType : Json
		{
			public IAsType Serializer;

			public override DDeserializeExsit DeserializeExist { get;  set; }
			/// <summary>
			/// Reads a fresh DeserializeType value and lets the strategy apply it to o.
			/// </summary>
			public void _DeserializeExsit( IStringReader stream, ref object o ) => Serializer.DeserializeExist( Json.Serializer[ Serializer.DeserializeType ].DeserializeNew( stream ), ref o );
			/// <summary>
			/// Lets the strategy supply the object to fill through the FromInitialized callback,
			/// instead of reading a fresh value first.
			/// </summary>
			public void _DeserializeExsitFromInitialized( IStringReader stream, ref object o ) => Serializer.DeserializeExist( new DeserializeExistMember( Serializer.DeserializeType, stream ).FromInitialized, ref o );

			public ExistType(IAsType Serializer) : base(Serializer)
			{
				this.Serializer = Serializer;
				this.DeserializeExist = Serializer.RequireInitialized ? _DeserializeExsitFromInitialized : _DeserializeExsit;
			}
		}

		
		/// <summary>
		/// Holds a value whose target type is not known yet. The constructor reads it as text with
		/// ReadString: a quoted string is kept unescaped, a collection or bare token is kept as raw
		/// text, and a bare null becomes a null s. To later re-reads that text with the chosen
		/// type's converter.
		/// </summary>
		public struct Object : zaldarel.Serialize.IObject
		{
			public string s;
			public Object( IStringReader stream )
			{
				s = ReadString(stream);
			}
			
			/// <summary>
			/// The converter is checked before the text, so an unsupported type throws even for a
			/// null value; a null or empty s then gives null. A stored quoted "12" is kept as 12,
			/// so To(typeof(int)) still parses it to 12.
			/// </summary>
			public object To(Type tyoe)
			{
				var DeserializeNew = Json.Serializer[tyoe].DeserializeNew;

				if ( DeserializeNew == null )
					throw new Exception("zaldarel Json: The Type Do Not Support DeserializeNew");
				if ( s == null || s.Length == 0 )
					return null;

				var _s = new StringReader.FromString(s);
				_s.MoveNext();
				return DeserializeNew(_s);
			}
			public T To<T>() => (T)To(typeof(T));
			/// <summary>
			/// In-place counterpart of To; a null or empty s leaves o unchanged.
			/// </summary>
			public void To(Type tyoe ,ref object o)
			{
				var DeserializeExist = Json.Serializer[tyoe].DeserializeExist;
				if ( DeserializeExist == null )
					throw new Exception("zaldarel Json: The Type Do Not Support DeserializeExist");
				if ( s == null || s.Length == 0 )
					return;
				
				var _s = new StringReader.FromString(s);
				_s.MoveNext();
				DeserializeExist(_s, ref o);
			}
		}

		/// <summary>
		/// Lazy registry of converters: each entry is built on its first lookup and reused after
		/// that.
		/// </summary>
		public class CSerializer
		{
			private Dictionary<Type, Json> Serializer = new Dictionary<Type, Json>();

			private Json Add( Type type, Json serializer )
			{
				Serializer.Add(type, serializer);
				return serializer;
			}
			/// <summary>
			/// Looks the type up in the cache and otherwise builds a converter by TypeCode. Type
			/// codes without a case below, such as Decimal, DateTime and SByte, fall to the default
			/// branch and are adapted from Serialize.Serializer like any other type.
			/// </summary>
			public Json this[ Type type ]
			{
				get
				{
					Json r;

					if ( Serializer.ContainsKey(type) )
						r = Serializer[type];
					else switch ( Type.GetTypeCode(type) )
					{
						// The integer converters use the current culture's ToString and Parse, and
						// read a bare null as a null result rather than a number.
						case TypeCode.Byte:
							r = Add(type, new Json(
								( o, stream, indent ) => stream.Write(((byte)o).ToString()),
								stream => {
									var s = ReadString(stream);
									if ( s == null )
										return null;
									return byte.Parse(s);
								}));
							break;
						// Accepts true, false and null in any letter case, quoted or bare, with
						// null read as false; anything else throws.
						case TypeCode.Boolean:
							r = Add(type, new Json(
								( o, stream, indent ) => stream.Write(((bool)o) ? "true" : "false"),
								stream => {
									var s = ReadStringWithoutCheckingNull(stream);
									switch ( s.Length )
									{
										case 4:
											switch ( s.ToLower() )
											{
												case "null":
													return false;
												case "true":
													return true;
											}
											break;
										case 5:
											if ( s.ToLower() == "false" )
												return false;
											break;
									}
									throw new Exception("Json Derializer Boolean: Convert Bool Fail");
								}));
							break;
						// A char is written as a one-character JSON string with escaping. Reading
						// requires exactly one character after unescaping, so an escaped n in
						// quotes gives a newline.
						case TypeCode.Char:
							r = Add(type, new Json(
								( o, stream, indent ) => { stream.Write('"'); new Writer.JsonToStream(stream).Write(((char)o)); stream.Write('"'); },
								stream => {
									var s = ReadString(stream);
									if ( s == null )
										return (object)null;
									if ( s.Length != 1 )
										throw new Exception("Json Derializer Char: Json Length Not 1");
									return (object)(s[ 0 ]);
								}));
							break;
						// Floating-point values use the invariant culture, so the decimal point is
						// always a period whatever the machine's locale.
						case TypeCode.Double:
							r = Add(type, new Json(
								( o, stream, indent ) => stream.Write(((double)o).ToString(CultureInfo.InvariantCulture)),
								stream => {
									var s = ReadString(stream);
									if ( s == null )
										return null;
									return double.Parse(s, CultureInfo.InvariantCulture);
								}));
							break;
						case TypeCode.Single:
							r = Add(type, new Json(
								( o, stream, indent ) => stream.Write(((float)o).ToString(CultureInfo.InvariantCulture)),
								stream => {
									var s = ReadString(stream);
									if ( s == null )
										return null;
									return float.Parse(s, CultureInfo.InvariantCulture);
								}));
							break;
						case TypeCode.Int64:
							r = Add(type, new Json(
								( o, stream, indent ) => stream.Write(((long)o).ToString()),
								stream => {
									var s = ReadString(stream);
									if ( s == null )
										return null;
									try {
										return long.Parse(s);
									} catch (Exception) {
										Console.WriteLine("asdadsasda: " + s + " " + s.Length);
										throw new Exception(s);
									}
								}));
							break;
						case TypeCode.Int32:
							r = Add(type, new Json(
								( o, stream, indent ) => stream.Write(((int)o).ToString()),
								stream => {
									var s = ReadString(stream);
									if ( s == null )
										return null;
									return int.Parse(s);
								}));
							break;
						case TypeCode.Int16:
							r = Add(type, new Json(
								( o, stream, indent ) => stream.Write(((short)o).ToString()),
								stream => {
									var s = ReadString(stream);
									if ( s == null )
										return null;
									return short.Parse(s);
								}));
							break;
						case TypeCode.UInt64:
							r = Add(type, new Json(
								( o, stream, indent ) => stream.Write(((ulong)o).ToString()),
								stream => {
									var s = ReadString(stream);
									if ( s == null )
										return null;
									return ulong.Parse(s);
								}));
							break;
						case TypeCode.UInt32:
							r = Add(type, new Json(
								( o, stream, indent ) => stream.Write(((UInt32)o).ToString()),
								stream => {
									var s = ReadString(stream);
									if ( s == null )
										return null;
									return UInt32.Parse(s);
								}));
							break;
						case TypeCode.UInt16:
							r = Add(type, new Json(
								( o, stream, indent ) => stream.Write(((UInt16)o).ToString()),
								stream => {
									var s = ReadString(stream);
									if ( s == null )
										return null;
									return UInt16.Parse(s);
								}));
							break;
						// A null string is written as the bare token null.
						case TypeCode.String:
							r = Add(type, new Json(
								( o, stream, indent ) => {
									if(!WriteNull(stream, o))
									{
										stream.Write('"');
										new Json.Writer.JsonToStream(stream).Write(((string)o));
										stream.Write('"');
									}
								},
								stream => ReadString(stream)));
							break;
						default:
							// Byte arrays are stored as base64 text. Values declared as object are
							// written with the converter of their runtime type and read back as a
							// deferred Object, since the declared type gives no target.
							if ( type == typeof(byte[]) )
								r = Add(type, new Json(
									( o, stream, indent ) => { if ( !WriteNull(stream, o) ) new Writer.JsonToStream(stream).Write(Extension.ToBase64((byte[])o)); },
									stream => Extension.FromBase64(ReadString(stream))));
							else if ( type == typeof(object) || type == typeof(zaldarel.Serialize.Object) )
								r = Add(type, new Json(
									( o, stream, indent ) => { if ( !WriteNull(stream, o) ) Json.Serializer[o.GetType()].SerializeFunc(o, stream, indent); },
									stream => new Object(stream)));
							else if ( type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>) )
							{
								// Nullable<T> writes null or the underlying value with T's
								// converter. Reading goes through Object, so a bare null or empty
								// text yields null and anything else is parsed as T.
								var NoneNullableType = type.GetGenericArguments()[0];
								r = Add(type, new Json(
									( o, stream, indent ) => {
										if ( !WriteNull(stream, o) )
											Json.Serializer[NoneNullableType].SerializeFunc(o, stream, indent);
									},
									stream => {
										return new Object(stream).To(NoneNullableType);
									}));
							}
							else if ( type == typeof(ValueTuple<IElementDeserializer, IElementDeserializer>) )
								r = Add(type, new Json(
									( o, stream, indent ) => {
										throw new NotSupportedException();
									},
									stream => {
										// These tuple converters only read: they take the first
										// item, or name/value pair, of a collection and skip the
										// rest once that pair has been read.
										var j = ReadArray(stream);
										if ( j == null )
											return null;
										// Both deserializers capture this enumerator: the key's
										// MoveNext steps onto the value, and the value's action
										// drains the remaining items.
										var objs = j.GetEnumerator();
										if ( objs.MoveNext() )
											return new ValueTuple<IElementDeserializer, IElementDeserializer>(
												new KeyDeserializer(objs.Current, objs.MoveNext),
												new ElementDeserializerThenAction(objs.Current, () => { while ( objs.MoveNext() ) ReadNull(objs.Current); })
											);
										// An empty collection yields null.
										return null;
									}));
							else if ( type == typeof(ValueTuple<string, IElementDeserializer>) )
								r = Add(type, new Json(
									( o, stream, indent ) => {
										throw new NotSupportedException();
									},
									stream => {
										var j = ReadStringDictionary(stream);
										if ( j == null )
											return null;
										var objs = j.GetEnumerator();
										if ( objs.MoveNext() )
											return new ValueTuple<string, IElementDeserializer>(
												objs.Current.name,
												new ElementDeserializerThenAction(objs.Current.value, () => { while ( objs.MoveNext() ) ReadNull(objs.Current.value); })
											);
										return null;
									}));
							else
							{
								// Other types ask Serialize.Serializer for a strategy and wrap it,
								// choosing the Exist subclass only when the strategy can fill
								// existing objects. The interface tests run in a fixed order, so a
								// strategy that implements several is treated as the first match.
								// A conversion strategy with no Serialize function but with a
								// DeserializeType shares that type's converter directly.
								var serializeAs = zaldarel.Serialization.Serialize.Serializer[ type ];
								if ( serializeAs is IAsStringDictionary asd )
									r = Add(type, asd.DeserializeExist == null ? new Json(asd) : new ExistStringDictionary(asd));
								else if ( serializeAs is IAsDictionary ad )
									r = Add(type, ad.DeserializeExist == null ? new Json(ad) : new ExistDictionary(ad));
								else if ( serializeAs is IAsArray aa )
									r = Add(type, aa.DeserializeExist == null ? new Json(aa) : new ExistArray(aa));
								else if ( serializeAs is IAsType at )
									if ( at.Serialize == null && at.DeserializeType != null )
										r = Add(type, Json.Serializer[ at.DeserializeType ]);
									else
										r = Add(type, at.DeserializeExist == null ? new Json(at) : new ExistType(at));
								else
									throw new Exception($"zaldarel Binary: Cannot Auto Generate Serializer");
							}
							break;
					}
					return r;
				}

				// Setting replaces or adds an entry, so callers can override a built-in converter
				// before or after its first use.
				set {
					if ( Serializer.ContainsKey(type) )
						Serializer[type] = value;
					else
						Serializer.Add(type, value);
				}
			}
		}
		/// <summary>
		/// Helpers that advance the shared reader in place. The value readers leave Current on the
		/// first character after what they read, so the next reader starts where the last one
		/// stopped.
		/// </summary>
		public class Reader
		{
			public Reader()
			{ }

			/// <summary>
			/// Undoes the escapes that Writer.JsonToStream writes, so "\n" comes back as a newline.
			/// Stops after the closing quote and moves one past it.
			/// </summary>
			public static IEnumerable<char> EnumerateCharFromJsonString( IStringReader c )
			{
				while ( c.MoveNext() )
					switch ( c.Current )
					{
						case '\\':
							// A backslash at the very end of the input ends the sequence without a
							// character.
							if ( !c.MoveNext() )
								yield break;
							yield return Unescape(c.Current);
							break;
						case '"':
							c.MoveNext();
							yield break;
						default:
							yield return c.Current;
							break;
					}
			}
			/// <summary>
			/// The character an escape letter stands for: n, t, r, f and b give the control
			/// characters; any other character (\\, ") stands for itself.
			/// </summary>
			private static char Unescape( char c )
			{
				switch ( c )
				{
					case 'n': return '\n';
					case 't': return '\t';
					case 'r': return '\r';
					case 'f': return '\f';
					case 'b': return '\b';
					default: return c;
				}
			}
			/// <summary>
			/// Treats a quoted string as nested JSON: its unescaped characters feed a new reader,
			/// which ReadArray parses, and empty quotes give null. The outer reader advances only
			/// as the inner one is read.
			/// </summary>
			public static IEnumerable<IStringReader> ArrayFromJsonString( IStringReader c )
			{
				// c.current is '"'
				var r = new StringReader.FromEnumerator(EnumerateCharFromJsonString(c));
				if ( r.MoveNext() )
					return Json.ReadArray(r);
				else
					return null;
			}
			/// <summary>
			/// Yields the same reader c once per element, positioned on the element's first
			/// character. A comma and a colon both count as separators, which lets dictionary
			/// readers treat key:value as two items. The caller must read each element before the
			/// next MoveNext; otherwise the default case yields the same position again. Any of ],
			/// } or ) ends the sequence.
			/// </summary>
			public static IEnumerable<IStringReader> ArrayFromJsonCollection( IStringReader c )
			{
				c.MoveNext();
				while ( true )
				{
					Json.Reader.SkipSpace(c);
					switch ( c.Current )
					{
						case ',':
						case ':':
							// Input that ends right after a separator ends the sequence.
							if ( !c.MoveNext() )
								yield break;
							yield return c;
							break;
						case ']':
						case '}':
						case ')':
							// c.current is end
							c.MoveNext();
							yield break;
						default:
							yield return c;
							break;
					}
				}
			}

			/// <summary>
			/// Returns when the reader is on a non-space character or has run out of input; callers
			/// then look at Current, which throws EndOfStreamException once the input has run out.
			/// </summary>
			public static void SkipSpace( IStringReader c )
			{
				while ( true )
				{
					switch ( c.Current )
					{
						case '\t':
						case '\n':
						case '\f':
						case '\r':
						case ' ':
							break;
						default:
							return;
					}
					if ( !c.MoveNext() )
						return;
				}
			}
			/// <summary>
			/// Skips a bare token such as a number, true or null, stopping on whitespace or a
			/// separator without consuming it.
			/// </summary>
			public static void NullFromJsonObject( IStringReader c )
			{
				//后面不能添加null的符号
				while ( true )
				{
					switch ( c.Current )
					{
						case ' ':
						case '\t':
						case '\r':
						case '\n':
						case '\f':
						case ':':
						case ',':
						case ')':
						case ']':
						case '}':
							return;
					}
					if ( !c.MoveNext() )
						return;
				}
			}
			/// <summary>
			/// Skips a quoted string. A backslash skips the character after it, so an escaped quote
			/// does not end the string.
			/// </summary>
			public static void NullFromJsonString( IStringReader c )
			{
				// c.current must is '"'
				while ( c.MoveNext() )
					switch ( c.Current )
					{
						case '\\':
							if ( !c.MoveNext() )
								return;
							break;
						case '"':
							c.MoveNext();
							return;
					}
			}
			/// <summary>
			/// Skips a whole collection by skipping each element with ReadNull, which recurses into
			/// nested collections and strings.
			/// </summary>
			public static void NullFromJsonCollection( IStringReader c )
			{
				c.MoveNext();
				while ( true )
				{
					Json.Reader.SkipSpace(c);
					switch ( c.Current )
					{
						case ',':
						case ':':
							if ( !c.MoveNext() )
								return;
							break;
						case ']':
						case '}':
						case ')':
							// c.current is end
							c.MoveNext();
							return;
						default:
							Json.ReadNull(c);
							break;
					}
				}
			}

			public static IEnumerable<(string name, IStringReader value)> StringDictionaryFromJsonString( IStringReader c )
			{
				var r = new StringReader.FromEnumerator(EnumerateCharFromJsonString(c));
				if ( r.MoveNext() )
					return Json.ReadStringDictionary(r);
				else
					return null;
			}
			/// <summary>
			/// Tracks a pending name, read at the start or after a comma. A colon yields the name
			/// with the reader on the value, and name resets to null after each pair. For
			/// {"a":1,"b":2} this yields (a, reader on 1) and then (b, reader on 2). The caller
			/// must read each value before asking for the next pair, or the unread value is taken
			/// as the next name.
			/// </summary>
			public static IEnumerable<(string name, IStringReader value)> StringDictionaryFromJsonCollection( IStringReader c )
			{
				c.MoveNext();
				string name = null;
				while ( true )
				{
					Json.Reader.SkipSpace(c);
					switch ( c.Current )
					{
						case ',':
							if ( c.MoveNext() )
								name = Json.ReadString(c);
							else
								yield break;
							break;
						case ':':
							if ( c.MoveNext() )
								yield return (name, c);
							else
								yield break;
							name = null;
							break;
						case ']':
						case '}':
						case ')':
							// c.current is end
							c.MoveNext();
							yield break;
						default:
							name = Json.ReadString(c);
							break;
					}
				}
			}
			
			/// <summary>
			/// Collects characters up to the next whitespace or separator without consuming it: for
			/// the input true, the result is true and Current stays on the comma. If Current is
			/// already a delimiter, the result is empty. At the end of the input, it returns what
			/// it has collected.
			/// </summary>
			public static string StringFromJsonObject( IStringReader c )
			{
				var r = "";
				//后面不能添加null的符号
				do
				{
					switch ( c.Current )
					{
						case '\t':
						case '\n':
						case '\f':
						case '\r':
						case ' ':
						case ':':
						case ',':
						case ')':
						case ']':
						case '}':
						return r;
					}
					r += c.Current.ToString();
				}
				while ( c.MoveNext() );
				return r;
			}
			/// <summary>
			/// Unescapes the same way as EnumerateCharFromJsonString. Input that ends before the
			/// closing quote returns what was read so far instead of throwing.
			/// </summary>
			public static string StringFromJsonString( IStringReader c )
			{
				// c.current must is '"'
				var sb = new List<char>();
				while ( c.MoveNext() )
					switch ( c.Current )
					{
						case '\\':
							if ( c.MoveNext() )
								sb.Add(Unescape(c.Current));
							else
								return new string(sb.ToArray());
							break;
						case '"':
							c.MoveNext();
							return new string(sb.ToArray());
						default:
							sb.Add(c.Current);
							break;
				}
				return new string(sb.ToArray());
			}
		}
		
		public class Writer
		{
			public Writer() { }

			/// <summary>
			/// Escaping writer: it wraps another IStringWriter and writes backslash escapes for
			/// backslash, quote, newline, tab, carriage return, form feed and backspace, passing
			/// every other character through unchanged. It does not add the surrounding quotes;
			/// callers write those.
			/// </summary>
			public class JsonToStream : IStringWriter, IStreamWriter<char>
			{
				public IStringWriter s;

				/// <summary>
				/// A null target falls back to a fresh writer, whose text Value then returns.
				/// </summary>
				public JsonToStream( IStringWriter s ) => this.s = s ?? new StringWriter.ToStream(null);
				public string Value { get => s.Value; }
				public void Write( char value )
				{
					switch ( value )
					{
						#region
						case '\\':
							s.Write(@"\\");
							break;
						case '\n':
							s.Write(@"\n");
							break;
						case '\t':
							s.Write(@"\t");
							break;
						case '\r':
							s.Write(@"\r");
							break;
						case '\f':
							s.Write(@"\f");
							break;
						case '\b':
							s.Write(@"\b");
							break;
						case '"':
							s.Write(@"\""");
							break;
						#endregion
						default:
							s.Write(value);
							break;
					}
				}
				/// <summary>
				/// Escapes the string one character at a time through Write(char).
				/// </summary>
				public void Write( string value )
				{
					foreach ( var s1 in value )
						Write(s1);
				}
			}
		}
	}
}
