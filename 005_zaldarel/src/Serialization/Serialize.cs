/*
 * Builds serialization strategies for .NET types by reflection. Each nested generator
 * (ByInterface, ByMember, ByEnumerator, ByType) inspects a Type and returns an integer rank paired
 * with an ISerializeAs strategy, or (-1, null) when it declines the type. A strategy has one of
 * four shapes: a single converted value (IAsType), an ordered element list (IAsArray), key/value
 * entries (IAsDictionary) or string-keyed entries (IAsStringDictionary). Deserialization pulls
 * IElementDeserializer items from enumerators and asks each one for a value of a requested type.
 * Dictionary-shaped data can also be written as an array, with each entry packed into a ValueTuple
 * whose constructor delegate is cached in ValueTupleCreator.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using System.Reflection;
using zaldarel.Serialization;
using System.Numerics;
using zaldarel.Expression;

namespace zaldarel.Serialization
{
	public static class Serialize
	{
		/// <summary>
		/// Turns one dictionary entry (key, key type, value, value type) into a boxed
		/// ValueTuple&lt;K,V&gt; and returns it with that closed tuple type, so dictionaries can be
		/// written as plain arrays. For example, an entry (5, typeof(int), "a", typeof(string))
		/// yields a boxed (5, "a") paired with typeof(ValueTuple&lt;int, string&gt;).
		/// </summary>
		private static (object, Type) SerializeDictionaryElementAsArray((object, Type, object, Type) element) {
			var key = (element.Item2, element.Item4);
			// Only the first entry for a given key/value type pair builds the constructor
			// delegate. Later entries reuse the cached one.
			if (!ValueTupleCreator.ContainsKey(key)) {
				var tupleType = typeof(ValueTuple<,>).MakeGenericType(key.Item1, key.Item2);
				ValueTupleCreator.Add(key, (tupleType, Expression.Expression.MakeDelagate<Func<object, object, object>>(
					tupleType.GetConstructors().Where(i => {
						var parameters = i.GetParameters();
						return parameters.Length == 2 && parameters[0].ParameterType == key.Item1 && parameters[1].ParameterType == key.Item2;
					}).First(), key.Item1, key.Item2, tupleType)));
			}
			// The closed tuple type is returned along with the value, so the caller serializes the
			// element under that declared type.
			var (type, creator) = ValueTupleCreator[key];
			return (creator(element.Item1, element.Item3), type);
		}
		/// <summary>
		/// A static cache shared by every dictionary strategy in this class. It maps (key type,
		/// value type) to the closed ValueTuple type and a delegate that calls its two-argument
		/// constructor.
		/// </summary>
		private static Dictionary<(Type, Type), (Type, Func<object, object, object>)> ValueTupleCreator =
			new Dictionary<(Type, Type), (Type, Func<object, object, object>)>();

		public static Serializer Serializer = new Serializer();

		/// <summary>
		/// Adapters that turn lambdas supplied by the caller into array or dictionary strategies.
		/// No reflection over the target type is involved.
		/// </summary>
		public class ByCustom {
			/// <summary>
			/// Both the new-instance path and the existing-instance path call the same Deserializer
			/// lambda. The new path passes default(TObject) as the starting instance, so the lambda
			/// must create the object itself when it receives null or a zeroed struct.
			/// </summary>
			public class Serializer<TObject> : IAsArray, IAsCollection {
				protected Func<TObject, IEnumerable<(object, Type)>> _Serializer;
				protected Func<TObject, IEnumerator<IElementDeserializer>, TObject> Deserializer;

				public Serializer(
						Func<TObject, IEnumerable<(object, Type)>> _Serializer,
						Func<TObject, IEnumerator<IElementDeserializer>, TObject> Deserializer
					) {
					this._Serializer = _Serializer;
					this.Deserializer = Deserializer;
				}

				/// <summary>
				/// Nullable is true. Count and CountByInstance return null delegates, so no element
				/// count is offered ahead of time.
				/// </summary>
				bool IAsCollection.Nullable => true;
				Func<int> IAsCollection.Count => default;
				Func<object, int> IAsCollection.CountByInstance => default;

				IEnumerable<(object, Type)> IAsArray.Serialize(object o)
					=> _Serializer((TObject)o);

				Func<IEnumerator<IElementDeserializer>, object> IAsArray.DeserializeNew
					=> (i) => Deserializer(default, i);

				Serialize.DAsArrayDeserialize IAsArray.DeserializeExist => DeserializeExist;
				/// <summary>
				/// The lambda's return value replaces o through the ref parameter, so the lambda
				/// may return a different instance instead of mutating the one passed in.
				/// </summary>
				private void DeserializeExist(IEnumerator<IElementDeserializer> enumerable, ref object o)
					{ o = Deserializer((TObject)o, enumerable); }
			}

			/// <summary>
			/// Exposes the same lambdas in two forms. The dictionary form passes entries through
			/// unchanged. The array form packs each entry into a ValueTuple on the way out and
			/// unpacks tuple pairs on the way in.
			/// </summary>
			public class DictionarySerializer<TObject> : IAsArray, IAsCollection, IAsDictionary {
				protected Func<TObject, IEnumerable<(object, Type, object, Type)>> _Serializer;

				protected Func<TObject, IEnumerator<(IElementDeserializer, IElementDeserializer)>, TObject> Deserializer;
				
				public DictionarySerializer(
						Func<TObject, IEnumerable<(object, Type, object, Type)>> _Serializer,
						Func<TObject, IEnumerator<(IElementDeserializer, IElementDeserializer)>, TObject> Deserializer
					) {
					this._Serializer = _Serializer;
					this.Deserializer = Deserializer;
				}

				bool IAsCollection.Nullable => true;
				Func<int> IAsCollection.Count => default;
				Func<object, int> IAsCollection.CountByInstance => default;

				IEnumerable<(object, Type)> SerializeAsArray(IEnumerable<(object, Type, object, Type)> o)
					=> o.Select(i => SerializeDictionaryElementAsArray(i));

				IEnumerable<(object, Type)> IAsArray.Serialize(object o) {
					var rtn = _Serializer((TObject)o);
					// A null result from the lambda gives a null array rather than an empty
					// sequence. Select is lazy, so tuples are built only as the caller enumerates.
					if (rtn == default) return default;
					return SerializeAsArray(rtn);
				}

				/// <summary>
				/// Each array element is asked to deserialize as the tuple type
				/// (IElementDeserializer, IElementDeserializer), which gives separate deserializers
				/// for key and value. The cast throws InvalidCastException if the element produces
				/// anything else. Because this is an iterator, pairs are read only as the
				/// Deserializer lambda pulls them.
				/// </summary>
				IEnumerator<(IElementDeserializer, IElementDeserializer)> ArrayToDic(IEnumerator<IElementDeserializer> IEnumerable) {
					while(IEnumerable.MoveNext())
						yield return ((IElementDeserializer, IElementDeserializer))
							IEnumerable.Current.DeserializeNew(typeof((IElementDeserializer, IElementDeserializer)));
				}
				
				/// <summary>
				/// A null enumerator short-circuits to null, and the lambda is not called.
				/// </summary>
				Func<IEnumerator<IElementDeserializer>, object> IAsArray.DeserializeNew =>
					(i) => i == default ? default : Deserializer(default, ArrayToDic(i));
				
				Serialize.DAsArrayDeserialize IAsArray.DeserializeExist => DeserializeExistArray;
				private void DeserializeExistArray(IEnumerator<IElementDeserializer> enumerable, ref object o)
					{ o = Deserializer((TObject)o, ArrayToDic(enumerable)); }

				IEnumerable<(object, Type, object, Type)> IAsDictionary.Serialize(object o)
					=> _Serializer((TObject)o);

				Func<IEnumerator<(IElementDeserializer, IElementDeserializer)>, object> IAsDictionary.DeserializeNew
					=> (i) => Deserializer(default, i);

				Serialize.DAsDictionaryDeserialize IAsDictionary.DeserializeExist => DeserializeExist;
				private void DeserializeExist(IEnumerator<(IElementDeserializer, IElementDeserializer)> enumerable, ref object o)
					{ o = Deserializer((TObject)o, enumerable); }
			}
		}

		/// <summary>
		/// Chooses a strategy from interfaces that the type implements. An interface qualifies when
		/// it is, or inherits, a closed ISerializeAsType&lt;T&gt;, and the type has a matching
		/// deserializing constructor. The serialize side invokes the interface method on the
		/// instance. The deserialize side invokes the chosen constructor.
		/// </summary>
		public class ByInterface : ISerializerGenerator {
			public (int, ISerializeAs) Generate(Type type) {
				{// by Interface
					// Returns self when self is a closed form of target. Otherwise it returns the
					// first interface of self that is a closed form of target, or null if there is
					// none.
					Func<Type, Type, Type> getInterfaceByGenericTypeIncludeSelf = (self, target) =>
						self.IsGenericType && self.GetGenericTypeDefinition() == target ? self
						: self.GetInterfaces().Where(j => j.IsGenericType && j.GetGenericTypeDefinition() == target).FirstOrDefault();
					// Pairs each implemented interface with its ISerializeAsType<T> form and drops
					// interfaces that have none.
					var potentialOfInterface =
						type.GetInterfaces().Select(i => (i, getInterfaceByGenericTypeIncludeSelf(i, typeof(ISerializeAsType<>))))
						.Where(i => i.Item2 != default);
					// Each candidate needs a constructor, public or not. ISerializeAsArray needs
					// one taking IEnumerator<IElementDeserializer>. ISerializeAsDictionary needs
					// one taking an enumerator of deserializer pairs. Any other candidate needs
					// one taking T. For example, a class implementing ISerializeAsType<string>
					// with a private ctor(string) qualifies.
					var potentialWithConstructor = (from i in potentialOfInterface
												   let p = i.Item2.GetGenericArguments()[0]
												   let c = i.Item1 == typeof(ISerializeAsArray) ?
													   type.GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public,
														   default, new Type[] { typeof(IEnumerator<IElementDeserializer>) }, default)
													   : i.Item1 == typeof(ISerializeAsDictionary) ? type.GetConstructor(
														   BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public,
														   default, new Type[] { typeof(IEnumerator<(IElementDeserializer, IElementDeserializer)>) }, default
													   )
													   : type.GetConstructor(
													   BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public,
													   default, new Type[] { p }, default)
												   where c != default
												   select (i.Item1, i.Item2, c)).ToList();

					// No interface has a usable constructor, so the generator declines the type.
					if (potentialWithConstructor.Count() == 0) return (-1, default);
					
					// Candidates whose constructor carries the zaldarel Serialize attribute take
					// precedence. If none is marked, every candidate stays in.
					var potential = potentialWithConstructor.Where(i => i.Item3.GetCustomAttribute<global::zaldarel.Serialize>() != default);

					if (potential.Count() == 0) potential = potentialWithConstructor;

					// Depth is the number of BaseType steps from the type up to the first class
					// that declares one of the methods implementing the candidate's
					// ISerializeAsType<T>. For example, if class D inherits the implementation
					// from its base class B, the depth is 1. MinMulti is keyed on this depth.
					var potentialWithInheritDepth = potential.MinMulti(i => {
						int depth = 0;
						var declareList = from j in type.GetInterfaceMap(i.Item2).TargetMethods select j.DeclaringType;
						var type2 = type;
						while (type2 != default) { if (declareList.Contains(type2)) break; depth++; type2 = type2.BaseType; }
						return depth;
					});
					

					// Adds the open generic definition of the interface, so a closed
					// ISerializeAsType<X> can be compared with typeof(ISerializeAsType<>).
					var potentialWithInterfaceType = potentialWithInheritDepth.Select(i => (i.Item1, i.Item1.IsGenericType ? i.Item1.GetGenericTypeDefinition() : i.Item1, i.Item2, i.Item3));

					// Ranks ISerializeAsType<> as 0, ISerializeAsArray as 1 and
					// ISerializeAsDictionary as 2 for MaxMulti. Any other interface that derives
					// from ISerializeAsType<T> reaches the throw.
					var potentialWithInterfaceTypePriority = potentialWithInterfaceType.MaxMulti(i =>
						i.Item2 == typeof(ISerializeAsType<>) ? 0 :
						i.Item2 == typeof(ISerializeAsArray) ? 1 :
						i.Item2 == typeof(ISerializeAsDictionary) ? 2 :
						throw new Exception($"zaldarel.Serialization ByInterface Generate potentialWithInterfaceTypePriority: Cannot Match Interface")
					);
					

					// Remaining ties are settled by order, taking the first entry.
					var (sourceInterface, interfaceType, deserializeType, selectedConstructor) = potentialWithInterfaceTypePriority.First();
					// This is the constructor's parameter type: T for the plain form, or the
					// enumerator type for the array and dictionary forms.
					var deserializeTypeType = selectedConstructor.GetParameters()[0].ParameterType;
					// Takes the first target method of the ISerializeAsType<T> interface map and
					// invokes it with no arguments. That method must be parameterless, or Invoke
					// throws.
					var serializeMethod = type.GetInterfaceMap(deserializeType).TargetMethods[0];
					var SerializeInstance = new Func<object, object>(i => serializeMethod.Invoke(i, default));
					var Deserialize = new Func<object, object>(i => selectedConstructor.Invoke(new object[] { i }));

					// All three branches return rank 0.
					if (interfaceType == typeof(ISerializeAsType<>)) {
						return (0, new SerializerAsType(
							deserializeTypeType, SerializeInstance, Deserialize
						));
					} else if (interfaceType == typeof(ISerializeAsArray)) {
						return (0, new SerializerAsArray(
							deserializeTypeType, SerializeInstance, Deserialize
						));
					} else if (interfaceType == typeof(ISerializeAsDictionary)) {
						return (0, new SerializerAsDictioanry(
							deserializeTypeType, SerializeInstance, Deserialize
						));
					} else throw new Exception($"ISerializeAs: Undefined Type");
				}
			}

			/// <summary>
			/// A single-value strategy. Null maps to null in both directions without calling either
			/// delegate. There is no in-place update path, so DeserializeExist is null.
			/// </summary>
			public class SerializerAsType : IAsType {
				protected Type Type;
				protected Func<object, object> Serializer;
				protected Func<object, object> Deserializer;
				public SerializerAsType(
						Type Type, Func<object, object> Serializer, Func<object, object> Deserializer
					) {
					this.Type = Type;
					this.Serializer = Serializer;
					this.Deserializer = Deserializer;
				}
				Func<object, object> IAsType.Serialize => (i) => i == default ? default : Serializer(i);
				Type IAsType.DeserializeType => Type;
				bool IAsType.RequireInitialized => false;
				Func<object, object> IAsType.DeserializeNew => (i) => i == default ? default : Deserializer(i);
				DAsTypeDeserializeExist IAsType.DeserializeExist => default;
			}

			/// <summary>
			/// The instance's serialize method must return IEnumerable&lt;(object, Type)&gt;,
			/// because its result is cast to that type. Deserialization hands the whole enumerator
			/// to the constructor found by ByInterface.
			/// </summary>
			public class SerializerAsArray : IAsArray {
				protected Type Type;
				protected Func<object, object> Serializer;
				protected Func<object, object> Deserializer;
				public SerializerAsArray(
						Type Type, Func<object, object> Serializer, Func<object, object> Deserializer
					) {
					this.Type = Type;
					this.Serializer = Serializer;
					this.Deserializer = Deserializer;
				}
				public bool Nullable => true;
				public Func<int> Count => default;
				public Func<object, int> CountByInstance => default;
				protected virtual IEnumerable<(object, Type)> SerializeAsArray(object o)
					=> (IEnumerable<(object, Type)>)o;
				IEnumerable<(object, Type)> IAsArray.Serialize(object o)
					=> o == default ? default : SerializeAsArray(Serializer(o));

				/// <summary>
				/// Because Func is contravariant in its input, this Func&lt;object, object&gt; can
				/// be returned as the IAsArray.DeserializeNew delegate. The subclass overrides it
				/// to convert the input first.
				/// </summary>
				protected virtual Func<object, object> ArrayDeserializer => (i) => {
					if (i == default) return default;
					else return Deserializer(i);
				};
				Func<IEnumerator<IElementDeserializer>, object> IAsArray.DeserializeNew => ArrayDeserializer;

				Serialize.DAsArrayDeserialize IAsArray.DeserializeExist => default;
			}
			/// <summary>
			/// The instance's serialize method yields (key, key type, value, value type) entries.
			/// The array view packs each entry into a ValueTuple. The array deserializer unpacks
			/// pairs before calling the constructor, which takes an enumerator of pairs.
			/// </summary>
			public class SerializerAsDictioanry : SerializerAsArray, IAsDictionary {
				public SerializerAsDictioanry(
					Type Type, Func<object, object> Serializer, Func<object, object> Deserializer
				) : base(Type, Serializer, Deserializer) { }
				protected override IEnumerable<(object, Type)> SerializeAsArray(object o)
					=> (o as IEnumerable<(object, Type, object, Type)>).Select(i => SerializeDictionaryElementAsArray(i));
				IEnumerable<(object, Type, object, Type)> IAsDictionary.Serialize(object o)
					=> o == default ? default : (IEnumerable<(object, Type, object, Type)>)Serializer(o);
				/// <summary>
				/// Works the same way as the ByCustom version: each array element is read as a pair
				/// of deserializers, lazily.
				/// </summary>
				IEnumerator<(IElementDeserializer, IElementDeserializer)> ArrayToDic(IEnumerator<IElementDeserializer> IEnumerable) {
					while (IEnumerable.MoveNext())
						yield return ((IElementDeserializer, IElementDeserializer))
							IEnumerable.Current.DeserializeNew(typeof((IElementDeserializer, IElementDeserializer)));
				}
				protected override Func<object, object> ArrayDeserializer => (i) => {
					if (i == default) return default;
					else return Deserializer(ArrayToDic((IEnumerator<IElementDeserializer>)i));
				};
				Func<IEnumerator<(IElementDeserializer, IElementDeserializer)>, object> IAsDictionary.DeserializeNew
					=> (i) => i == default ? default : Deserializer(i);
				Serialize.DAsDictionaryDeserialize IAsDictionary.DeserializeExist => default;
			}
		}

		/// <summary>
		/// Builds a strategy from the type's fields and properties. It declines object, the
		/// zaldarel Serialize.Object type, Type and its runtime class, enums, arrays, IDictionary
		/// types, primitive numerics, bool, char and string.
		/// </summary>
		public class ByMember : ISerializerGenerator {
			public (int, ISerializeAs) Generate(Type type) {
				if (type == typeof(object) || type == typeof(global::zaldarel.Serialize.Object)) return (-1, default);
				else if (type == typeof(Type) || type == typeof(Type).GetType()) return (-1, default);
				else if (type.BaseType == typeof(System.Enum)) return (-1, default);

				{ // is array
					var elementType = Reflection.EnumerateItemType(type);
					// The name check recognises arrays: element type System.Int32 plus "[]" equals
					// System.Int32[], so int[] is declined here.
					if (elementType != default && elementType.FullName + "[]" == type.FullName) return (-1, default);
				}
				if (typeof(System.Collections.IDictionary).IsAssignableFrom(type)) return (-1, default);

				switch (type.FullName) {
					case "System.Object":
					case "System.Byte":
					case "System.Int32":
					case "System.Boolean":
					case "System.Char":
					case "System.Double":
					case "System.Single":
					case "System.Int64":
					case "System.Int16":
					case "System.UInt32":
					case "System.UInt64":
					case "System.UInt16":
					case "System.String":
						return (-1, default);
					default:
						break;
				}

				// Holds int.MaxValue when no class in the chain has a marked field or property.
				// Otherwise it holds the chain index (0 is the type itself) of the first class,
				// counting upward, that declares one. This value becomes the returned rank.
				int inheritMarkedSerializeLevel = int.MaxValue;
				var bindingMethod = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
				List<MemberInfo> Members = new List<MemberInfo>();
				var checkedMethodInfo = new HashSet<MethodInfo>();
				var typeList = new List<Type>();
				// The chain runs from the type itself through each BaseType up to System.Object.
				var typeDec = type; { do { typeList.Add(typeDec); typeDec = typeDec.BaseType; } while (typeDec != null); }
				var find = false;
				// The lookup uses DeclaredOnly and inherit false, so each class is checked only
				// for members it declares itself.
				foreach (var (level, superType) in typeList.WithIndex()) {
					foreach (var member in superType.GetMembers(bindingMethod)) {
						if (member is FieldInfo fieldInfo) {
							if (fieldInfo.GetCustomAttribute<global::zaldarel.Serialize>(false) != default) {
								find = true;
								break;
							}
						} else if (member is PropertyInfo propertyInfo) {
							if (propertyInfo.GetCustomAttribute<global::zaldarel.Serialize>(false) != default) {
								find = true;
								break;
							}
						}
					}
					if (find) {
						inheritMarkedSerializeLevel = level;
						break;
					}
				}
				// Reversing the chain gathers members base-first, and that order becomes the
				// element order of the array form. For example, Base.a comes before Derived.b.
				typeList.Reverse();
				// In marked mode only attributed fields and properties are taken. A marked
				// property without both a getter and a setter throws.
				if (find) {
					foreach (var superType in typeList)
						foreach (var member in superType.GetMembers(bindingMethod)) {
							if (member is FieldInfo fieldInfo) {
								if (fieldInfo.GetCustomAttribute<global::zaldarel.Serialize>(false) != default) {
									Members.Add(member);
								}
							} else if (member is PropertyInfo propertyInfo) if (propertyInfo.GetCustomAttribute<global::zaldarel.Serialize>(false) != default) {
								// The getter's base definition is recorded, so an overridden
								// property marked in both base and derived classes is added once,
								// at the base position, through the base PropertyInfo.
								if (checkedMethodInfo.Contains(propertyInfo.GetMethod.GetRuntimeBaseDefinition())) continue;
								if (!propertyInfo.CanRead) throw new Exception($"zaldarel TryAddSerializeInfo: {propertyInfo.To<PropertyInfo, string>()} Do Not Have Getter");
								if (!propertyInfo.CanWrite) throw new Exception($"zaldarel TryAddSerializeInfo: {propertyInfo.To<PropertyInfo, string>()} Do Not Have Setter");
								checkedMethodInfo.Add(propertyInfo.GetMethod.GetRuntimeBaseDefinition());
								Members.Add(member);
							}
						}
				}
				else {
					// In unmarked mode every instance field, public or private, that each class in
					// the chain declares is taken. Fields for which Reflection.DeclaringType
					// reports an interface, IntPtr or UIntPtr are skipped.
					foreach (var superType in typeList) {
						foreach (var field in superType.GetFields(bindingMethod)) {
							var declaringType = Reflection.DeclaringType(field);
							if (declaringType.IsInterface) continue;
							if (declaringType == typeof(IntPtr) || declaringType == typeof(UIntPtr)) continue;
							Members.Add(field);
						}
					}
				}

				// With exactly one member, and when IsNullable is false, the type serializes as
				// that member's value alone. For example, a struct with one int field is written
				// as a bare int.
				if (Members.Count == 1 && !type.IsNullable())
					return (inheritMarkedSerializeLevel, new SerializerAsType(type, Members[0]));

				// ValueTuple types get only the positional array form. All other types also get
				// the name-keyed form from Serializer.
				if (type.FullName.StartsWith("System.ValueTuple`")) {
					return (inheritMarkedSerializeLevel, new SerializerAsArrayOnly(type, Members.ToArray()));
				}
				return (inheritMarkedSerializeLevel, new Serializer(type, Members.ToArray()));
			}

			/// <summary>
			/// Serializes the type as the value of its single member. DeserializeType is the
			/// member's type, not the outer type.
			/// </summary>
			public class SerializerAsType : IAsType {
				protected readonly Type Type;
				protected readonly IMember Member;
				public SerializerAsType(
						Type Type,
						IMember Member
					) {
					this.Type = Type;
					this.Member = Member;
				}
				public SerializerAsType(
						Type Type,
						System.Reflection.MemberInfo Member
					) {
					this.Type = Type;
					this.Member = new Member(Member);
				}

				public Func<object, object> Serialize => (i) => Member.Get(i);
				public Type DeserializeType => Member.Type;
				public bool RequireInitialized => false;
				public Func<object, object> DeserializeNew => (i) => {
					// GetUninitializedObject runs no constructor, so every other field keeps its
					// default value.
					var rtn = FormatterServices.GetUninitializedObject(Type);
					Member.Set(rtn, i);
					return rtn;
				};
				public DAsTypeDeserializeExist DeserializeExist => default;
			}

			/// <summary>
			/// Maps array element i to Member[i]. MemberDictionary indexes the same members by name
			/// for keyed input. The optional RequireInitialized array runs parallel to Member. A
			/// true flag means that member's current value is updated in place instead of being
			/// replaced.
			/// </summary>
			public class SerializerAsArrayOnly : IAsArray {
				protected readonly Type Type;
				protected readonly IMember[] Member;
				protected readonly Dictionary<string, IMember> MemberDictionary;
				public bool Nullable { get; set; }
				protected readonly bool[] RequireInitialized;
				protected readonly Dictionary<string, bool> RequireInitializedDictionary;
				public SerializerAsArrayOnly(
						Type Type,
						params IMember[] Member
					) {
					this.Type = Type;
					Nullable = Type.IsNullable();
					{
						this.Member = Member;
						MemberDictionary = new Dictionary<string, IMember>();
						// Dictionary.Add throws if two IMember instances share a Name. The
						// MemberInfo constructor below qualifies duplicate names instead.
						foreach (var member in Member)
							MemberDictionary.Add(member.Name, member);
					}
				}
				public SerializerAsArrayOnly(
						Type Type,
						params MemberInfo[] MemberInfo
					) {
					this.Type = Type;
					Nullable = Type.IsNullable();
					{
						Member = new IMember[MemberInfo.Length];
						MemberDictionary = new Dictionary<string, IMember>();
						// When a name repeats, for example when a derived class redeclares field x
						// from its base, the later member is keyed with its ReflectedType name:
						// "x" and "Derived.x". Since ByMember gathers members base-first, the base
						// member keeps the plain name.
						foreach (var i in MemberInfo.Index()) {
							var member = MemberInfo[i];
							var key = member.DeclaringName();
							if (MemberDictionary.ContainsKey(key)) key = member.ReflectedType.Name + "." + key;
							Member[i] = new Member(member, key);
							MemberDictionary.Add(key, Member[i]);
						}
					}
				}
				/// <summary>
				/// RequireInitialized must have one flag per member, in the same order. The flags
				/// are also indexed by member name for keyed input.
				/// </summary>
				public SerializerAsArrayOnly(
						Type Type,
						IMember[] Member, bool[] RequireInitialized
					) : this(Type, Member) {
					this.RequireInitialized = RequireInitialized;
					RequireInitializedDictionary = new Dictionary<string, bool>();
					foreach (var i in Member.Index())
						RequireInitializedDictionary.Add(Member[i].Name, RequireInitialized[i]);
				}
				public SerializerAsArrayOnly(
						Type Type,
						MemberInfo[] MemberInfo, bool[] RequireInitialized
					) : this(Type, MemberInfo) {
					this.RequireInitialized = RequireInitialized;
					RequireInitializedDictionary = new Dictionary<string, bool>();
					foreach (var i in Member.Index())
						RequireInitializedDictionary.Add(Member[i].Name, RequireInitialized[i]);
				}
				/// <summary>
				/// The fixed element count is the number of members.
				/// </summary>
				Func<int> IAsCollection.Count => () => Member.Length;
				Func<object, int> IAsCollection.CountByInstance => default;
				IEnumerable<(object, Type)> IAsArray.Serialize(object o)
					=> o == default ? default : SerializeExceptNull(o);
				/// <summary>
				/// Lazily yields each member's value tagged with its declared type, in member
				/// order.
				/// </summary>
				private IEnumerable<(object, Type)> SerializeExceptNull(object o)
					{ foreach (var i in Member) yield return (i.Get(o), i.Type); }
				public IEnumerable<Type> DeserializeType =>
					from i in Member select i.Type;
				/// <summary>
				/// Returns null when no flags were given. Otherwise it returns a delegate that
				/// pairs each member type with its flag.
				/// </summary>
				public Func<IEnumerable<(Type, bool)>> DeserializeTypeRequireInitialized =>
					RequireInitialized == default ? default :
					() => from i in Member.Index() select (Member[i].Type, RequireInitialized[i]);
				/// <summary>
				/// Creates an uninitialized instance and fills members by position. Fewer elements
				/// than members leave the rest at default. More elements run past the end of Member
				/// and throw IndexOutOfRangeException.
				/// </summary>
				Func<IEnumerator<IElementDeserializer>, object> IAsArray.DeserializeNew =>
					(enumerable) => {
						if (enumerable == default) return default;
						var rtn = FormatterServices.GetUninitializedObject(Type);
						var index = 0;
						while (enumerable.MoveNext()) { var member = Member[index++]; member.Set(rtn, enumerable.Current.DeserializeNew(member.Type)); }
						return rtn;
					};
				Serialize.DAsArrayDeserialize IAsArray.DeserializeExist => DeserializeExist;
				/// <summary>
				/// Updates o in place. Without flags, each element replaces its member. A flagged
				/// member's current value is read, passed by ref to the element's DeserializeExist,
				/// and written back. The write-back is required for value-type members, because Get
				/// returns a boxed copy.
				/// </summary>
				private void DeserializeExist(IEnumerator<IElementDeserializer> enumerable, ref object o) {
					if (enumerable == default) return; var index = 0;
					if (RequireInitialized == default)
						while (enumerable.MoveNext()) { var member = Member[index++]; member.Set(o, enumerable.Current.DeserializeNew(member.Type)); }
					else while (enumerable.MoveNext())
						if (!RequireInitialized[index]) {
							var member = Member[index++]; member.Set(o, enumerable.Current.DeserializeNew(member.Type));
						} else { var member = Member[index++]; var obj = member.Get(o); enumerable.Current.DeserializeExist(member.Type, ref obj); member.Set(o, obj); }
				}
			}
			/// <summary>
			/// Adds the string-keyed form on top of the positional one, using MemberDictionary
			/// keys. Entries may arrive in any order, and members whose keys are absent keep
			/// default values.
			/// </summary>
			public class Serializer : SerializerAsArrayOnly, IAsStringDictionary {
				public Serializer(
						Type Type,
						params IMember[] Member
					) : base(Type, Member) { }
				public Serializer(
						Type Type,
						params MemberInfo[] MemberInfo
					) : base(Type, MemberInfo) { }
				public Serializer(
						Type Type,
						IMember[] Member, bool[] RequireInitialized
					) : base(Type, Member, RequireInitialized) { }
				public Serializer(
						Type Type,
						MemberInfo[] MemberInfo, bool[] RequireInitialized
					) : base(Type, MemberInfo, RequireInitialized) { }
				IEnumerable<(string, object, Type)> IAsStringDictionary.Serialize(object o)
					=> o == default ? default : SerializeAsDictionaryExceptNull(o);
				private IEnumerable<(string, object, Type)> SerializeAsDictionaryExceptNull(object o)
					{ foreach (var i in Member) yield return (i.Name, i.Get(o), i.Type); }
				Func<IEnumerator<(string, IElementDeserializer)>, object> IAsStringDictionary.DeserializeNew =>
					(enumerable) => {
						if (enumerable == default) return default;
						var rtn = FormatterServices.GetUninitializedObject(Type);
						// An unknown key is rethrown with the key in the message. The try also
						// covers the nested DeserializeNew call, so a KeyNotFoundException raised
						// there is reported under this key as well.
						while (enumerable.MoveNext()) { var i = enumerable.Current; var (key, value) = i; try { MemberDictionary[key].Set(rtn, value.DeserializeNew(MemberDictionary[key].Type)); } catch (KeyNotFoundException) { throw new Exception("zaldarel ByMember Serializer Deserialize: KeyNotFoundException: " + key); } }
						return rtn;
					};
				Serialize.DAsStringDictionaryDeserialize IAsStringDictionary.DeserializeExist => DeserializeExist;
				/// <summary>
				/// With flags, RequireInitializedDictionary is consulted first, so an unknown key
				/// also reaches the catch. In that case the message carries no key.
				/// </summary>
				private void DeserializeExist(IEnumerator<(string, IElementDeserializer)> enumerable, ref object o) {
					if (enumerable == default) return;
					try {
						if (RequireInitialized == default)
							while (enumerable.MoveNext()) {
								var (key, value) = enumerable.Current;
								var member = MemberDictionary[key];
								member.Set(o, value.DeserializeNew(member.Type));
							}
						else while (enumerable.MoveNext()) {
							var (key, value) = enumerable.Current;
							if (!RequireInitializedDictionary[key]) {
								var member = MemberDictionary[key];
								member.Set(o, value.DeserializeNew(member.Type));
							} else {
								var member = MemberDictionary[key];
								var obj = member.Get(o);
								value.DeserializeExist(member.Type, ref obj);
								member.Set(o, obj);
							}
						}
					} catch (KeyNotFoundException) { throw new Exception("zaldarel ByMember Serializer Deserialize: KeyNotFoundException"); }
				}
			}
		}

		/// <summary>
		/// Handles any type for which Reflection.EnumerateItemType reports an item type. Arrays get
		/// rank 0. Other types get the number of BaseType steps from the type to the class that
		/// declares its IEnumerable&lt;T&gt; implementation. KeyValuePair items produce dictionary
		/// strategies.
		/// </summary>
		public class ByEnumerator : ISerializerGenerator {
			public (int, ISerializeAs) Generate(Type type) {
				var elementType = Reflection.EnumerateItemType(type);
				if (elementType == default) return (-1, default);

				if (elementType.FullName + "[]" == type.FullName) return (0, new Serializer(type, elementType));

				int inheritMarkedSerializeLevel = 0;
				ISerializeAs SerializeAs; {
					// GetInterfaceMap cannot be called on an interface type, so IEnumerable<T>
					// itself skips the depth walk and keeps rank 0.
					if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IEnumerable<>)) {
					} else {
						var isClassFromInterface = from i in type.GetInterfaceMap(typeof(IEnumerable<>).MakeGenericType(elementType)).TargetMethods select i.DeclaringType;
						var type2 = type;
						while (type2 != default) { if (isClassFromInterface.Contains(type2)) break; inheritMarkedSerializeLevel++; type2 = type2.BaseType; }
					}
					// A KeyValuePair<string, X> element type selects the string-keyed strategy.
					// Any other key type selects the general dictionary strategy.
					if (elementType.IsGenericType && elementType.GetGenericTypeDefinition() == typeof(KeyValuePair<,>)) {
						SerializeAs = elementType.GenericTypeArguments[0] == typeof(string) ?
							new StringDictionarySerializer(type, elementType) :
							(ISerializeAs)new DictionarySerializer(type, elementType);


					} else SerializeAs = new Serializer(type, elementType);
				}
				return (inheritMarkedSerializeLevel, SerializeAs);
			}

			/// <summary>
			/// The shared base for collection strategies. Serialization enumerates the instance.
			/// Deserialization gathers elements into a List&lt;ElementType&gt; and then converts
			/// that list into the target type.
			/// </summary>
			public abstract class ASerializer : IAsArray {
				private Func<IEnumerator<IElementDeserializer>, object> DeserializeNew;
				public bool Nullable { get; set; }
				protected abstract Type Type { get; }
				protected abstract Type ElementType { get; }
				/// <summary>
				/// Inside this constructor, Type and ElementType are the parameters, which shadow
				/// the abstract properties. Derived classes set their backing fields only after
				/// this constructor returns.
				/// </summary>
				public ASerializer(
						Type Type, Type ElementType
					) {
					{
						Nullable = Type.IsNullable();
						var Properties = Type.GetProperties(BindingFlags.Instance | BindingFlags.Public);
						var property = Properties.FirstOrDefault(i => i.Name == nameof(ICollection.Count));
						if (property == null) property = Properties.FirstOrDefault(i => i.Name == nameof(Array.Length));
						// CountByInstance uses a public instance property named Count, then one
						// named Length, and falls back to Enumerable.Count<ElementType> when
						// neither exists.
						if (property != default)
							CountByInstance = Expression.Expression.MakeDelagate<Func<object, int>>(property, Type, typeof(int));
						else
							CountByInstance = Expression.Expression.MakeDelagate<Func<object, int>>(
								typeof(Enumerable).GetMethods(BindingFlags.Public | BindingFlags.Static).First(i => i.Name == "Count" && i.GetParameters().Length == 1)
								.MakeGenericMethod(ElementType), Type, typeof(int));
					}
					var isArray = ElementType.FullName + "[]" == Type.FullName;
					var isAbstract = Type.IsAbstract || Type.IsInterface;
					// For an abstract or interface target, the List itself is returned; for
					// example, IEnumerable<int> receives a List<int>. An array target gets a copy
					// in a new array. Any other target is constructed with the list as its only
					// argument, so it needs a constructor that accepts it, or Activator throws.
					DeserializeNew = (enumerable) => {
						if (enumerable == default) return default;
						var values = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(ElementType));
						while (enumerable.MoveNext()) values.Add(enumerable.Current.DeserializeNew(ElementType));
						if (isAbstract) return values;
						else if (isArray) {
							var rtn = Array.CreateInstance(ElementType, values.Count);
							values.CopyTo(rtn, 0); return rtn;
						}
						else return Activator.CreateInstance(Type, new object[] { values });
					};
				}
				/// <summary>
				/// There is no fixed count; only the per-instance count is available.
				/// </summary>
				Func<int> IAsCollection.Count => null;
				public Func<object, int> CountByInstance { get; set; }
				IEnumerable<(object, Type)> IAsArray.Serialize(object o) => o == default ? default : SerializeExceptNull(o);
				/// <summary>
				/// Each item is tagged with the declared ElementType, not its runtime type.
				/// </summary>
				private IEnumerable<(object, Type)> SerializeExceptNull(object o) { foreach (var i in o as System.Collections.IEnumerable) yield return (i, ElementType); }
				Func<IEnumerator<IElementDeserializer>, object> IAsArray.DeserializeNew => DeserializeNew;
				Serialize.DAsArrayDeserialize IAsArray.DeserializeExist => null;
			}
			public class Serializer : ASerializer {
				protected Type _Type;
				protected Type _ElementType;

				protected override Type Type => _Type;
				protected override Type ElementType => _ElementType;

				public Serializer(
						Type Type,
						Type ElementType
					) : base (Type, ElementType) {
					this._Type = Type;
					this._ElementType = ElementType;
				}
			}
			/// <summary>
			/// Reads and writes KeyValuePair instances through their non-public instance fields
			/// named key and value. Entries are exposed both as whole pairs, through the base
			/// class's array form, and split into key and value.
			/// </summary>
			public class DictionarySerializer : ASerializer, IAsDictionary {
				protected Type _Type;
				protected Type _ElementType;
				protected Member Key;
				protected Member Value;
				private Func<IEnumerator<(IElementDeserializer, IElementDeserializer)>, object> DeserializeNew;

				protected override Type Type => _Type;
				protected override Type ElementType => _ElementType;

				public DictionarySerializer(
						Type Type,
						Type ElementType
					) : base(Type, ElementType) {
					this._Type = Type;
					this._ElementType = ElementType;
					this.Key = new Member(_ElementType.GetField("key", BindingFlags.Instance | BindingFlags.NonPublic));
					this.Value = new Member(_ElementType.GetField("value", BindingFlags.Instance | BindingFlags.NonPublic));
					var isAbstract = Type.IsAbstract || Type.IsInterface;
					DeserializeNew = (enumerable) => {
						if (enumerable == default) return default;
						var values = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(ElementType));
						while (enumerable.MoveNext()) {
							var (key, value) = enumerable.Current;
							// The KeyValuePair is boxed as object, so Key.Set and Value.Set change
							// that box in place. The same box is then added to the list.
							var instance = FormatterServices.GetUninitializedObject(ElementType);
							Key.Set(instance, key.DeserializeNew(Key.Type));
							Value.Set(instance, value.DeserializeNew(Value.Type));
							values.Add(instance);
						}
						// As in the base class, an abstract or interface target receives the list.
						// Any other target is built from the list through a single-argument
						// constructor.
						if (isAbstract) return values;
						else return Activator.CreateInstance(_Type, new object[] { values });
					};

				}
				/// <summary>
				/// Splits each enumerated pair into key and value, each tagged with its declared
				/// field type.
				/// </summary>
				private IEnumerable<(object, Type, object, Type)> SerializeExceptNull(object o) {
					foreach (var i in o as System.Collections.IEnumerable)
						yield return (Key.Get(i), Key.Type, Value.Get(i), Value.Type);
				}
				IEnumerable<(object, Type, object, Type)> IAsDictionary.Serialize(object o)
					=> o == default ? default : SerializeExceptNull(o);
				Func<IEnumerator<(IElementDeserializer, IElementDeserializer)>, object> IAsDictionary.DeserializeNew => DeserializeNew;
				Serialize.DAsDictionaryDeserialize IAsDictionary.DeserializeExist => null;
			}

			/// <summary>
			/// The key arrives already as a string, so it is stored directly without an element
			/// deserializer.
			/// </summary>
			public class StringDictionarySerializer : DictionarySerializer, IAsStringDictionary {
				private Func<IEnumerator<(string, IElementDeserializer)>, object> DeserializeNew;
				public StringDictionarySerializer(Type Type, Type ElementType) : base(Type, ElementType) {
					var isAbstract = Type.IsAbstract || Type.IsInterface;
					DeserializeNew = (enumerable) => {
						if (enumerable == default) return default;
						var values = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(ElementType));
						while (enumerable.MoveNext()) {
							var (key, value) = enumerable.Current;
							var instance = FormatterServices.GetUninitializedObject(ElementType);
							Key.Set(instance, key);
							Value.Set(instance, value.DeserializeNew(Value.Type));
							values.Add(instance);
						}
						if (isAbstract) return values;
						else return Activator.CreateInstance(_Type, new object[] { values });
					};
				}
				/// <summary>
				/// Each key is cast to string. This relies on the KeyValuePair key type being
				/// string, which ByEnumerator checks before choosing this class.
				/// </summary>
				private IEnumerable<(string, object, Type)> SerializeExceptNull(object o) {
					foreach (var i in o as System.Collections.IEnumerable)
						yield return ((string)Key.Get(i), Value.Get(i), Value.Type);
				}
				IEnumerable<(string, object, Type)> IAsStringDictionary.Serialize(object o) => o == default ? default : SerializeExceptNull(o);
				Func<IEnumerator<(string, IElementDeserializer)>, object> IAsStringDictionary.DeserializeNew => DeserializeNew;
				Serialize.DAsStringDictionaryDeserialize IAsStringDictionary.DeserializeExist => null;
			}
		}
		
		/// <summary>
		/// Handles enums and Type objects with rank int.MaxValue, and throws for Nullable&lt;&gt;.
		/// It declines everything else.
		/// </summary>
		public class ByType : ISerializerGenerator {
			public (int, ISerializeAs) Generate(Type type) {
				// An enum is mapped to its underlying integer type. All delegates on
				// ExplicitSerializer are null; only DeserializeType is set.
				if (type.BaseType == typeof(Enum))
					return (int.MaxValue, new ExplicitSerializer(type, type.GetEnumUnderlyingType()));
				// typeof(Type).GetType() is the runtime class of Type objects, so both the
				// declared and the actual type are matched. Type values round-trip as FullName
				// strings, with null kept as null.
				if (type == typeof(Type) || type == typeof(Type).GetType()) {
					var serializer = new Serializer(
						type, typeof(string),
						(o) => ((Type)o)?.FullName,
						(o) => ((string)o)?.ToType()
					);
					return (int.MaxValue, serializer);
				}
				if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
					throw new Exception("o0SerializerByType: Did Not Define Serializer For Nullable<> Type");
				return (-1, default);
			}
			public class ExplicitSerializer : IAsType {
				Func<object, object> IAsType.Serialize => default;
				bool IAsType.RequireInitialized => false;
				Func<object, object> IAsType.DeserializeNew => default;
				DAsTypeDeserializeExist IAsType.DeserializeExist => default;
				public Type DeserializeType { get; set; }
				public ExplicitSerializer(Type type, Type TargetType) =>
					DeserializeType = TargetType;
			}
			/// <summary>
			/// A single-value strategy built from delegates supplied to the constructor. Both
			/// delegates are settable after construction.
			/// </summary>
			public class Serializer : IAsType {
				public Func<object, object> Serialize { get; set; }
				bool IAsType.RequireInitialized => false;
				public Func<object, object> DeserializeNew { get; set; }
				DAsTypeDeserializeExist IAsType.DeserializeExist => default;
				public Type DeserializeType { get; set; }
				public Serializer(Type type, Type TargetType, Func<object, object> Serialize, Func<object, object> DeserializeNew) {
					DeserializeType = TargetType;
					this.Serialize = Serialize;
					this.DeserializeNew = DeserializeNew;
				}
			}
		}

		/// <summary>
		/// Each existing-instance delegate takes the target by ref, so an implementation can
		/// replace it. That is needed for boxed value types, or when a new object is returned.
		/// </summary>
		public delegate void DAsArrayDeserialize(IEnumerator<IElementDeserializer> enumerable, ref object o);
		public delegate void DAsDictionaryDeserialize(IEnumerator<(IElementDeserializer, IElementDeserializer)> enumerable, ref object o);
		public delegate void DAsStringDictionaryDeserialize(IEnumerator<(string, IElementDeserializer)> enumerable, ref object o);
		public delegate void DAsTypeDeserializeExist(object from, ref object o);
		public delegate void DFromInitialized(ref object o);

		/// <summary>
		/// Ordered element form. Serialize yields each value with its declared type. DeserializeNew
		/// builds a new instance. DeserializeExist updates an existing one, and may be null when no
		/// update path exists.
		/// </summary>
		public interface IAsArray : IAsCollection, ISerializeAs {
			IEnumerable<(object o, Type type)> Serialize(object o);
			Func<IEnumerator<IElementDeserializer>, object> DeserializeNew { get; }
			DAsArrayDeserialize DeserializeExist { get; }
		}

		/// <summary>
		/// Count gives a fixed element count and CountByInstance gives a count per instance. Either
		/// may be null when unavailable.
		/// </summary>
		public interface IAsCollection : ISerializeAs {
			bool Nullable { get; }
			Func<int> Count { get; }
			Func<object, int> CountByInstance { get; }
		}

		public interface IAsDictionary : IAsCollection, ISerializeAs {
			IEnumerable<(object key, Type key_type, object value, Type value_type)> Serialize(object o);
			Func<IEnumerator<(IElementDeserializer, IElementDeserializer)>, object> DeserializeNew { get; }
			DAsDictionaryDeserialize DeserializeExist { get; }
		}

		public interface IAsStringDictionary : IAsCollection, ISerializeAs {
			IEnumerable<(string key, object o, Type)> Serialize(object o);
			Func<IEnumerator<(string, IElementDeserializer)>, object> DeserializeNew { get; }
			DAsStringDictionaryDeserialize DeserializeExist { get; }
		}

		/// <summary>
		/// Single-value form. The object is converted to and from one value of DeserializeType.
		/// </summary>
		public interface IAsType : ISerializeAs {
			Func<object, object> Serialize { get; }
			Type DeserializeType { get; }
			/// <summary>
			/// Every implementation in this class returns false here.
			/// </summary>
			bool RequireInitialized { get; }
			Func<object, object> DeserializeNew { get; }
			DAsTypeDeserializeExist DeserializeExist { get; }
		}
	}

}
