/*
 * A reflection-based JSON round trip for a subclass's public fields. Serialize writes the runtime
 * type name under __type and each field by name; UnityEngine.Object fields are stored as an index
 * from an object-reference table. Deserialize creates that type and reads the fields back,
 * resolving indices through the table passed in. Object fields are only written when
 * SetObjectReference has been called first.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.Scripting;

[Preserve]
public class SoftSerializableObject
{
	private FieldInfo[] _fieldInfo;

	public SoftSerializableObject()
	{
		// The public fields of the runtime subclass, gathered once per instance.
		_fieldInfo = GetType().GetFields();
	}

	private IUnityObjectReference _objectRef = null;

	public void SetObjectReference(IUnityObjectReference objRef)
	{
		_objectRef = objRef;
	}

	public FieldInfo[] fields
	{
		get
		{
			return _fieldInfo;
		}
	}

	public string Serialize()
	{
		DataHelper stateDataHelper = new DataHelper();

		stateDataHelper.SetValue("__type", GetType().ToString());

		//get field names
		foreach (FieldInfo fInfo in GetType().GetFields())
		{
			if (typeof(UnityEngine.Object).IsAssignableFrom(fInfo.FieldType))
			{
				if (_objectRef == null)
				{
					Debug.Log("ObjectRef not set!");
				}
				else
				{
					UnityEngine.Object unityRef = (UnityEngine.Object)fInfo.GetValue(this);
					int index = _objectRef.AddObjectReference(unityRef);

					stateDataHelper.SetValue(fInfo.Name, index);
				}
			}
			else
			{
				stateDataHelper.SetValue(fInfo.Name, fInfo.GetValue(this));
			}
		}

		return MiniJSON.Json.Serialize(stateDataHelper.data);
	}

	public static SoftSerializableObject Deserialize(string json, IUnityObjectReference objRef)
	{
		DataHelper stateDataHelper = new DataHelper(MiniJSON.Json.Deserialize(json));

		// When __type is missing, the base type is created instead.
		System.Type type = System.Type.GetType(stateDataHelper.GetValue("__type", "SoftSerializableObject"));
		SoftSerializableObject soS = (SoftSerializableObject)System.Activator.CreateInstance(type);

		soS._objectRef = objRef;

		//get field names
		foreach (FieldInfo fInfo in soS.GetType().GetFields())
		{
			// Fields absent from the JSON, or stored as null, keep their default values.
			object unknown = stateDataHelper.GetValue(fInfo.Name, null);
			if (unknown != null)
			{
				if (typeof(UnityEngine.Object).IsAssignableFrom(fInfo.FieldType))
				{
					if (soS._objectRef == null)
					{
						Debug.LogError("ObjectRef not set!");
					}
					else
					{
						fInfo.SetValue(soS, soS._objectRef.GetObjectReference((int)unknown));
					}
				}
				else
				{
					fInfo.SetValue(soS, unknown);
				}
			}
		}

		return soS;
	}
}
