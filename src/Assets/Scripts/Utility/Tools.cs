/*
 * Static helpers for enum names, time formatting and stepping through enum values. Each name table
 * caches Enum.GetNames once and is indexed by the enum's integer value. TimeToString formats
 * seconds as minutes and seconds. The generic helpers check at runtime that T is an enum and wrap
 * around at either end.
 */
using UnityEngine;
using System;

public class Tools {

	// Enum string parsing
	private static EnumToString<AmmoType> _sAmmoType = new EnumToString<AmmoType>();
	/// <summary>
	/// Indexing by the (int) value returns the right name only when the enum's values run 0, 1, 2
	/// and so on without gaps, since GetNames lists names in value order. Any other value gives a
	/// wrong name or an out-of-range exception.
	/// </summary>
	private class EnumToString<T>where T:struct {
		private string[] _strings;
		public EnumToString () {
			_strings = Enum.GetNames(typeof(T));
		}
		public string this[int i] {
			get { return _strings[i]; }
		}
	}
	public static string ToString (AmmoType a) {
		return _sAmmoType[(int)a];
	}

	private static EnumToString<StatCat> _sStatCat = new EnumToString<StatCat>();
	public static string ToString (StatCat a) {
		return _sStatCat[(int)a];
	}

	private static EnumToString<StatName> _sStatName = new EnumToString<StatName>();
	public static string ToString (StatName a) {
		return _sStatName[(int)a];
	}

	private static EnumToString<ModuleType> _sModuleType = new EnumToString<ModuleType>();
	public static string ToString (ModuleType a) {
		return _sModuleType[(int)a];
	}

	private static EnumToString<GameMode> _sGameMode = new EnumToString<GameMode>();
	public static string ToString (GameMode a) {
		return _sGameMode[(int)a];
	}

	private static EnumToString<ModuleFactor> _sModuleFactor = new EnumToString<ModuleFactor>();
	public static string ToString (ModuleFactor a) {
		return _sModuleFactor[(int)a];
	}

	private static EnumToString<DropPool.DropType> _sDropType = new EnumToString<DropPool.DropType>();
	public static string ToString (DropPool.DropType a) {
		return _sDropType[(int)a];
	}

	private static EnumToString<DamageZone.DamageZoneType> _sDamageZoneType = new EnumToString<DamageZone.DamageZoneType>();
	public static string ToString (DamageZone.DamageZoneType a) {
		return _sDamageZoneType[(int)a];
	}

	/// <summary>
	/// Shows whole seconds only, leaves minutes unpadded and builds the two seconds digits
	/// separately. For example, t = 125.7 gives m = 2, s1 = floor(5.7 / 10) = 0 and s2 = (int)5.7 =
	/// 5, so the result is "2:05".
	/// </summary>
	public static string TimeToString (float t) {
		int m = (int)Mathf.Floor(t / 60f); 
		int s1 = (int)Mathf.Floor((t - m * 60)/ 10f); // the '10 seconds' place
		int s2 = (int)(t - (m * 60 + s1 * 10)); // the 'single seconds' place
		return m.ToString() + ":" + s1.ToString() + s2.ToString();
	}

	public static T[] EnumValues<T>() where T : struct, IConvertible {
		// The generic constraints cannot require an enum, so the check happens at runtime.
		if (!typeof( T ).IsEnum) {
			throw new ArgumentException("EnumValues type argument must be enum!");
		}
		return (T[])Enum.GetValues( typeof( T ) );
	}

	public static T NextEnumValue<T>(T e, bool skipFirst = false) where T : struct, IConvertible {
		if (!typeof( T ).IsEnum) {
			throw new ArgumentException("NextEnumValue type argument must be enum!");
		}
		T[] vals = (T[])Enum.GetValues( e.GetType() );
		// Past the last value it wraps to the first, or to the second when skipFirst is set. With
		// values A, B, C, Next(C) is A, or B with skipFirst.
		int index = Array.IndexOf(vals, e) + 1;
		return (index == vals.Length) ? (skipFirst ? vals[1] : vals[0]) : vals[index];
	}

	public static T PrevEnumValue<T>(T e, bool skipFirst = false) where T : struct, IConvertible {
		if (!typeof( T ).IsEnum) {
			throw new ArgumentException("PrevEnumValue type argument must be enum!");
		}
		T[] vals = (T[])Enum.GetValues( e.GetType() );
		int index = Array.IndexOf(vals, e);
		// From the first value it wraps to the last, and with skipFirst it also wraps from the
		// second. With values A, B, C, Prev(A) is C, and with skipFirst Prev(B) is C too.
		return (index == 0 || (skipFirst && index <= 1 )) ? vals[vals.Length - 1] : vals[index - 1];
	}

}
