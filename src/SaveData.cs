/*
 * Wraps PlayerPrefs in a lazily created singleton with typed getters and setters. Bools are stored
 * as 1 or 0, and dates as their ToString text. Lists and dictionaries become one string joined by
 * '|'. ConvertString turns each stored piece back into an int, float, enum, bool or string, and
 * any other type comes back as default. The setters only write through PlayerPrefs, and Save calls
 * PlayerPrefs.Save to write pending changes.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class SaveData{
	private static readonly char SEPARATOR = '|';
	
	private static SaveData _instance = null;
	public static SaveData instance{
		get{
			if(_instance == null){
				_instance = new SaveData();
			}
			return _instance;
		}
	}
	
	///**********************************************
	/// GET ACCESSORS
	///**********************************************
	public string GetString(string key){return GetString(key, string.Empty);}
	/// <summary>
	/// The defaults -1 and false can't be told apart from a stored -1 or false, so use HasKey when
	/// that matters.
	/// </summary>
	public int GetInt(string key){return GetInt(key, -1);}
	public float GetFloat(string key){return GetFloat(key, -1f);}
	public bool GetBool(string key){return GetBool(key, false);}
	
	public string GetString(string key, string defaultVal){
		return PlayerPrefs.GetString(key, defaultVal);
	}
	
	public int GetInt(string key, int defaultVal){
		return PlayerPrefs.GetInt(key, defaultVal);	
	}
    
    public float GetFloat(string key, float defaultVal){
		return PlayerPrefs.GetFloat(key, defaultVal);
	}
    
	public bool GetBool(string key, bool defaultVal){
		// Any stored int other than 1 reads as false; for example, 2 gives false.
		int val = PlayerPrefs.GetInt(key, defaultVal?1:0);
		return val == 1;	
	}
    	
	public DateTime GetDateTime(string key){
		if(HasKey(key)){
			// Parsed with the current culture, the same culture SetDateTime's ToString writes
			// with; a text that is not a date makes Convert.ToDateTime throw.
			return Convert.ToDateTime(GetString(key));
		}
		return DateTime.MinValue;
	}
	
	public List<T> GetList<T>(string key){
		if(HasKey(key) == false){
			return new List<T>();
		}
		
        List<T> retVal = new List<T>();
		string val = PlayerPrefs.GetString(key);
		// For example, "3|5|8" splits into "3", "5" and "8", each converted in order.
		string[] vals = val.Split(SEPARATOR);
		if(vals.Length > 0){
			for (int i = 0; i < vals.Length; i++){
				retVal.Add (this.ConvertString<T>(vals[i]));
			}
		}
        else if (val != string.Empty && val != null)
        {
            //Only one element available
            retVal.Add(this.ConvertString<T>(val));
        }
		
		return retVal;
	}
    
    public Dictionary<string, T> GetDictionary<T>(string key)
    {
        if (HasKey(key) == false)
        {
            return new Dictionary<string, T>();
        }

        Dictionary<string, T> ret = new Dictionary<string, T>();
        string val = PlayerPrefs.GetString(key);
        string[] vals = val.Split(SEPARATOR);
        // Pieces alternate key and value, so "a|1|b|2" gives a→1 and b→2. An odd piece count sends
        // vals[i + 1] out of range, and a repeated key makes Add throw.
        for (int i = 0; i < vals.Length; i += 2)//One pass gets two params
        {
            ret.Add(vals[i], ConvertString<T>(vals[i + 1]));
        }
        return ret;
    }
    
    public Dictionary<D, T> GetDictionary<D, T>(string key)
    {
        if (HasKey(key) == false)
        {
            return new Dictionary<D, T>();
        }

        Dictionary<D, T> ret = new Dictionary<D, T>();
        string val = PlayerPrefs.GetString(key);
        string[] vals = val.Split(SEPARATOR);
        for (int i = 0; i < vals.Length; i += 2)//One pass gets two params
        {
            // Keys also go through ConvertString, so an unsupported D turns every key into
            // default(D), and a second pair then throws in Add.
            ret.Add(ConvertString<D>(vals[i]), ConvertString<T>(vals[i + 1]));
        }
        return ret;
    }
    
	///**********************************************
	/// SET ACCESSORS
	///**********************************************
	public void SetString(string key, string value){
		PlayerPrefs.SetString(key, value);
	}
	
	public void SetInt(string key, int value){
		PlayerPrefs.SetInt(key, value);	
	}
    
    public void SetFloat(string key, float value){
		PlayerPrefs.SetFloat(key, value);	
	}
    
    public void SetBool(string key, bool value){
		PlayerPrefs.SetInt(key, value?1:0); //Set as integers
	}
    
	public void SetDateTime(string key, DateTime date){
		SetString(key, date.ToString());
	}
    
    public void SetList<T>(string key, List<T> arr)
    {	
		if(arr.Count > 0)
		{
			string buffer = string.Empty;
			for (int i = 0; i < arr.Count; i++)
			{
				// Each item is written via its ToString followed by '|'; the trailing separator is
				// cut below, so the list [1, 2] is stored as "1|2".
				buffer += string.Format("{0}{1}", arr[i], SEPARATOR);
			}
			PlayerPrefs.SetString(key, buffer.Remove(buffer.Length-1));
		}
		else
		{
			// An empty list deletes the key, so GetList later returns a fresh empty list instead
			// of parsing an empty string.
			Delete(key);
		}
    }
    
    public void SetDictionary<T>(string key, Dictionary<string, T> dict)
    {
		if(dict.Count > 0)
		{
			string buffer = string.Empty;
			foreach (KeyValuePair<string, T> valuePair in dict)
			{
				buffer += string.Format("{0}{1}{2}{3}", valuePair.Key, SEPARATOR, valuePair.Value, SEPARATOR);
			}
            PlayerPrefs.SetString(key, buffer.Remove(buffer.Length-1));
		}
		else
		{
			Delete(key);
		}
    }
    
    public void SetDictionary<D,T>(string key, Dictionary<D, T> dict)
    {
		if(dict.Count > 0)
		{
			string buffer = string.Empty;
			foreach (KeyValuePair<D, T> valuePair in dict)
			{
				buffer += string.Format("{0}{1}{2}{3}", valuePair.Key, SEPARATOR, valuePair.Value, SEPARATOR);
			}
            PlayerPrefs.SetString(key, buffer.Remove(buffer.Length-1));
		}
		else
		{
			Delete(key);
		}
    }
    
	//This functions does not work with class types, only use this with structures ( int, bool, string, etc..)
	public T ConvertString<T>(string value){
		System.Type type = typeof(T);
		
		if(type == typeof(int)){
			return (T)(object) int.Parse(value);	
		}
		else if(type == typeof(float)){
			// float.Parse uses the current culture, which matches string.Format in the Set
			// methods.
			return (T)(object) float.Parse(value);	
		}
		else if(type.IsEnum){
			// Enums are matched by name, which is what string.Format writes for an enum value.
			return (T)Enum.Parse(type, value);
		}
        else if(type == typeof(bool)){
			return (T)(object)bool.Parse(value);	
		}
		else if(type == typeof(string)){
			return (T)(object) value;	
		}
		// Every other type, including DateTime and classes, falls through to default(T), which is
		// null for reference types.
		return default(T);
	}
	
	public void Save(){
		PlayerPrefs.Save();	
	}
	
	public void Delete(string key){
		PlayerPrefs.DeleteKey(key);	
	}
	
	public void DeleteAll(){
		PlayerPrefs.DeleteAll();	
	}
	
	public bool HasKey(string key){
		return PlayerPrefs.HasKey(key);	
	}
}
