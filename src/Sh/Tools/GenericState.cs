/*
 * Holds a struct value whose changes pass through an optional veto event, onSetting, and then a
 * notification event, onSet; SetValueSilently skips both.
 */
using System;

namespace Sh.Tools
{
	public class GenericState<T> where T : struct
	{
		T value;
		
		public delegate void DelOnSet(T newValue);
		public delegate bool DelOnSetting(T newValue);
		
		public event DelOnSetting onSetting;
		public event DelOnSet onSet;
		
		public GenericState(){}
		
		public GenericState(DelOnSetting onSetting, DelOnSet onSet)
		{
			this.onSetting = onSetting;
			this.onSet = onSet;
		}
		
		public GenericState(T value)
		{
			this.value = value;
		}
		
		public GenericState(T value, DelOnSetting onSetting, DelOnSet onSet)
		{
			this.value = value;
			
			this.onSetting = onSetting;
			this.onSet = onSet;
		}
		
		
		public T Value
		{
			get { return value; }
			set {  SetValue(value, true); }
		}
		
		public void SetValueSilently(T value)
		{
			this.value = value;
		}
		
		public void SetValue(T value, bool setOnlyNew)
		{
			// The equality check casts both values to Enum, so T must be an enum whenever
			// setOnlyNew is true, which the Value setter always passes.
			Enum oldValueEnum = this.value as Enum;
			Enum newValueEnum = value as Enum;
			
			if (setOnlyNew && oldValueEnum.Equals(newValueEnum))
				return;
			
			bool change = true;
			
			if (onSetting != null)
				change = onSetting(value);
			
			if (change)
			{
				this.value = value;
				if (onSet != null)
					onSet(value);
			}
		}
	}
}
