/*
 * Converts between objects and Newtonsoft JSON tokens through two per-type tables: importers turn
 * a value into a JToken for Stringify, and exporters build a value from a JToken for Parse.
 * Lookups match the exact runtime type or the requested type. A one-dimensional array without its
 * own entry is handled element by element with its element type's converter, and any other
 * unregistered type throws. InitJsonClass registers a class either with custom converters or with
 * a list of fields and properties to copy, and each member value goes through the same tables.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace VelnoVel
{
	public class CustomJson
	{
		public Dictionary<Type, Func<object, JToken>> importerDict = new Dictionary<Type, Func<object, JToken>>();
		public Dictionary<Type, Func<JToken, object>> exporterDict = new Dictionary<Type, Func<JToken, object>>();

		public CustomJson()
		{
			importerDict.Add(typeof(short), (o) => JToken.FromObject(o));
			importerDict.Add(typeof(int), (o) => JToken.FromObject(o));
			importerDict.Add(typeof(long), (o) => JToken.FromObject(o));
			importerDict.Add(typeof(float), (o) => JToken.FromObject(o));
			importerDict.Add(typeof(double), (o) => JToken.FromObject(o));
			importerDict.Add(typeof(bool), (o) => JToken.FromObject(o));
			// Needs its own entry because the array fallback goes only one level deep: double[][]
			// would look up double[], which has no entry.
			importerDict.Add(typeof(double[][]), (o) => JArray.FromObject(o));

			importerDict.Add(typeof(bool?), (o) => JToken.FromObject(o));

			exporterDict.Add(typeof(short), (jt) => jt.ToObject<short>());
			exporterDict.Add(typeof(int), (jt) => jt.ToObject<int>());
			exporterDict.Add(typeof(long), (jt) => jt.ToObject<long>());
			exporterDict.Add(typeof(float), (jt) => jt.ToObject<float>());
			exporterDict.Add(typeof(double), (jt) => jt.ToObject<double>());
			exporterDict.Add(typeof(bool), (jt) => jt.ToObject<bool>());
			exporterDict.Add(typeof(double[][]), (jt) => ((JArray)jt).ToObject<double[][]>());

			exporterDict.Add(typeof(bool?), (jt) => jt.ToObject<bool?>());
		}

		public void InitJsonClass<T>(Func<object, JToken> importer, Func<JToken, object> exporter)
		{
			Type t = typeof(T);
			// Dictionary.Add throws on a duplicate, so each type can be registered only once, and
			// never again for the built-in types above.
			importerDict.Add(t, importer);
			exporterDict.Add(t, exporter);
		}

		public void InitJsonClass<T>(Func<object> ctor, params string[] props)
		{
			Type t = typeof(T);

			// 从Json中拷贝属性值
			exporterDict.Add(t, (jt) => {
				// Each parse builds a new instance from ctor and then fills only the listed
				// members.
				object ret = ctor();
				FetchFieldValues(ret, jt, props);
				return ret;
			});

			// 拷贝对象属性到Json
			importerDict.Add(t, (o) => {
				// The result is a JObject with one key per listed member, named exactly as in
				// props.
				JToken ret = new JObject();
				FetchJsonProperties(ret, o, props);
				return ret;
			});
		}

		public T Parse<T>(string text)
		{
			JToken jt = JToken.Parse(text);
			return (T)ParseByExporter(jt, typeof(T));
		}

		public string Stringify(object o)
		{
			return JsonConvert.SerializeObject(ToJTokenByImporter(o));
		}

		public void FetchJsonProperties(JToken target, object fromObject, params string[] propertyNames)
		{
			Type type = fromObject.GetType();

			foreach (string propertyName in propertyNames)
			{
				// Fields are tried before properties, public or not; a name that matches neither
				// throws.
				System.Reflection.FieldInfo field = type.GetField(propertyName, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);

				if (field == null)
				{
					System.Reflection.PropertyInfo prop = type.GetProperty(propertyName, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
					if (prop == null)
						throw new Exception("获取PropertyInfo[" + propertyName + "]失败");
					// Member values are converted recursively, so their types also need registered
					// importers.
					JToken jToken = ToJTokenByImporter(prop.GetValue(fromObject));
					target[propertyName] = jToken;
				}
				else
				{
					JToken jToken = ToJTokenByImporter(field.GetValue(fromObject));
					target[propertyName] = jToken;
				}
			}
		}

		// 返回值：任意值的JToken
		public JToken ToJTokenByImporter(object o)
		{
			// A null value becomes a null token and needs no importer.
			if (o == null)
				return null;

			Type t = o.GetType();
			Func<object, JToken> importer = null;
			importerDict.TryGetValue(t, out importer);
			if (importer == null)
			{
				// Example: an int[] without its own entry uses the int importer for each element,
				// giving a JArray; null elements stay null.
				if (IsArray(t) && t.GetArrayRank() == 1)
				{
					Type elemType = t.GetElementType();
					importerDict.TryGetValue(elemType, out importer);
					if (importer == null)
						throw new Exception("缺少Type<" + elemType.Name + ">的Importer");

					JArray ret = new JArray();
					Array arr = (Array)o;
					for (int i = 0; i < arr.Length; ++i)
					{
						object elem = arr.GetValue(i);
						ret.Add(elem == null ? null : importer(elem));
					}

					return ret;
				}
				else
				{
					throw new Exception("缺少Type<" + t.Name + ">的Importer");
				}
			}

			return importer(o);
		}

		public T ParseByExporter<T>(JToken jt)
		{
			return (T)ParseByExporter(jt, typeof(T));
		}

		public object ParseByExporter(JToken jt, System.Type type)
		{
			// A JSON null becomes null for any requested type, before any exporter is looked up.
			if (jt.Type == JTokenType.Null)
				return null;

			Func<JToken, object> exporter = null;
			exporterDict.TryGetValue(type, out exporter);
			if (exporter == null)
			{
				if (IsArray(type) && type.GetArrayRank() == 1)
				{
					Type elemType = type.GetElementType();

					exporterDict.TryGetValue(elemType, out exporter);
					if (exporter == null)
						throw new Exception("缺少Type<" + elemType.Name + ">的Exporter");

					JArray jarray = (JArray)jt;
					// Example: Parse<int[]>("[1,2]") finds no int[] exporter, builds an int array
					// of length 2, and fills it through the int exporter.
					Array array = Array.CreateInstance(elemType, jarray.Count);
					for (int i = 0; i < array.Length; ++i)
					{
						array.SetValue(jarray[i].Type == JTokenType.Null ? null : exporter(jarray[i]), i);
					}

					return array;
				}
				else
				{
					throw new Exception("缺少Type<" + type.Name + ">的Exporter");
				}
			}

			return exporter(jt);
		}

		//从fromJson中拷贝值
		public void FetchFieldValues(object target, JToken fromJson, params string[] fieldNames)
		{
			Type type = target.GetType();

			foreach (string fieldName in fieldNames)
			{
				// Same lookup order as FetchJsonProperties: a field first, then a property, and an
				// unknown name throws.
				System.Reflection.FieldInfo field = type.GetField(fieldName, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);

				if (field == null)
				{
					System.Reflection.PropertyInfo prop = type.GetProperty(fieldName, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);

					if (prop == null)
						throw new Exception("获取PropertyInfo[" + fieldName + "]失败");

					// The member's declared type, not the JSON content, chooses the exporter.
					object obj = ParseByExporter(fromJson[fieldName], prop.PropertyType);
					prop.SetValue(target, obj);
				}
				else
				{
					object obj = ParseByExporter(fromJson[fieldName], field.FieldType);
					field.SetValue(target, obj);
				}
			}
		}

		public bool IsArray(Type type)
		{
			// Every T[] type has System.Array as its direct base, whatever its rank, so callers
			// check GetArrayRank separately.
			return type.BaseType == typeof(Array);
		}
	}
}
