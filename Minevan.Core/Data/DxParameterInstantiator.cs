/*
 * Turns a type name and a string into a typed value by looking up a parser registered for that
 * type name. A shared static instance, created on first use of Instantiator, comes with parsers
 * for common numeric types, bool and string, and further handlers can be added with Add.
 */
using System;
using System.Collections;

namespace Minevan.Core.Data
{
	public class DxParameterInstantiator
	{
		private static DxParameterInstantiator mInstantiator = null;
		private Hashtable mInstantiators;

		public DxParameterInstantiator()
		{
			mInstantiators = new Hashtable();

			RegisterBaseTypes();

			// Every construction replaces the shared instance, so handlers added to an earlier
			// instance are no longer reached through Instantiator.
			mInstantiator = this;
		}

		private void RegisterBaseTypes() 
		{
			Add(typeof(Int32).FullName,new DxParameterInstantiatorHandler(GetInt32Instance));
			Add(typeof(UInt32).FullName,new DxParameterInstantiatorHandler(GetUInt32Instance));
			Add(typeof(bool).FullName,new DxParameterInstantiatorHandler(GetBooleanInstance));
			Add(typeof(double).FullName,new DxParameterInstantiatorHandler(GetDoubleInstance));
			Add(typeof(decimal).FullName,new DxParameterInstantiatorHandler(GetDecimalInstance));
			Add(typeof(Int64).FullName,new DxParameterInstantiatorHandler(GetInt64Instance));
			Add(typeof(ulong).FullName,new DxParameterInstantiatorHandler(GetUInt64Instance));
			Add(typeof(string).FullName,new DxParameterInstantiatorHandler(GetStringInstance));
		}

		public void Add(string aTypeName,DxParameterInstantiatorHandler aHandler) 
		{
			// Registering a type name twice throws, since Hashtable.Add rejects duplicate keys.
			mInstantiators.Add(aTypeName,aHandler);
		}

		public object GetInstance(string aTypeName, string aValue)
		{
			// Unknown type names fall back to returning the input string unchanged.
			if (!mInstantiators.ContainsKey(aTypeName))
				return aValue;

			DxParameterInstantiatorHandler lHandler = (DxParameterInstantiatorHandler)mInstantiators[aTypeName];
			
			return lHandler(aValue);
		}

		public static DxParameterInstantiator Instantiator
		{
			get 
			{
				if ( mInstantiator == null ) 
					new DxParameterInstantiator();
				return mInstantiator;
			}
		}

		public object GetInt32Instance(string aParameter)
		{
			// A null input yields the type's zero value; otherwise int.Parse uses the current
			// culture and throws on malformed text such as "12a".
			return aParameter == null ? 0 : int.Parse(aParameter);
		}

		public object GetInt64Instance(string aParameter)
		{
			return aParameter == null ? 0L : long.Parse(aParameter);
		}

		public object GetDecimalInstance(string aParameter)
		{
			return aParameter == null ? 0M : decimal.Parse(aParameter);
		}

		public object GetDoubleInstance(string aParameter)
		{
			return aParameter == null ? 0.0 : double.Parse(aParameter);
		}

		public object GetStringInstance(string aParameter)
		{
			return aParameter;
		}

		public object GetBooleanInstance(string aParameter)
		{
			return aParameter == null ? false : bool.Parse(aParameter);
		}

		public object GetUInt32Instance(string aParameter)
		{
			return aParameter == null ? (uint)0 : uint.Parse(aParameter);
		}

		public object GetUInt64Instance(string aParameter)
		{
			return aParameter == null ? (ulong)0 : ulong.Parse(aParameter);
		}
	}
}
