/*
 * Loads every localized string from the XML resource localized_texts/text into one table per
 * language code and answers lookups for the current language. init must run before GetText: it
 * builds a fresh table, fills it through initStrings and maps a Unity language name such as
 * "German" to its code, falling back to "en". GetApplicationSystemLanguage supplies such a name
 * from the Android locale or from Unity's system language.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.IO;
using System;
using System.Linq;
using System.Reflection;

public class LocalizationManager{

	public static LocalizationManager instance;
	Dictionary<string, Dictionary<string, string>> localizedContent;
	/// <summary>
	/// Each code must match a field name of XMLLocalizedStringNode, because initStrings reads the
	/// field by that name.
	/// </summary>
	string[] languages =  { "en", "de", "es", "fr", "it", "pt" };
	Dictionary<string,string> unityLanguages = new Dictionary<string, string>();

	string _currentLanguage = "en";

	public LocalizationManager() {
		//init mapping from Unity strings
		unityLanguages.Add("English", "en");
		unityLanguages.Add("German", "de");
		unityLanguages.Add("Spanish", "es");
		unityLanguages.Add("French", "fr");
		unityLanguages.Add("Italian", "it");
		unityLanguages.Add("Portuguese", "pt");
	}

	public static LocalizationManager Instance
	{
		get
			{
				if(instance == null){
					instance = new LocalizationManager();
				}
				return instance;
			}
	}

	public string GetText(string ID) 
	{
		try{
			return localizedContent[_currentLanguage][ID];
		}
		catch(KeyNotFoundException)
		{
			// A missing id or language yields an empty string rather than an exception.
			return string.Empty;
		}
	}

	public string GetText(string language, string ID) 
	{
		try{
			return localizedContent[language][ID];
		}
		catch(KeyNotFoundException)
		{
			return string.Empty;
		}
	}

	public void initStrings()
	{
		XmlSerializer serializer = new XmlSerializer( typeof(XMLLocalizedStringContainer) );

		TextAsset text = Resources.Load("localized_texts/text") as TextAsset;
		Stream stream = new MemoryStream (text.bytes , false );

		XMLLocalizedStringContainer resources = serializer.Deserialize( stream ) as XMLLocalizedStringContainer;
		stream.Close();

		//init dictionary tables with localized content
		for(int i=0; i < languages.Length; i++) {
			Dictionary<string,string> localizedContentLang = new Dictionary<string, string>();
			string selLang = languages[i];
			for(int j=0; j<resources.xmlLocalizedStringNodes.Count; j++){
				System.Type type = resources.xmlLocalizedStringNodes[j].GetType();
				// Reflection picks the node field named after the code; for example, "de" reads
				// each node's de value.
				FieldInfo field = type.GetField(selLang);

				string val = (string)field.GetValue(resources.xmlLocalizedStringNodes[j]);

				// Ids must be unique in the file, because Dictionary.Add throws on a repeat.
				localizedContentLang.Add(resources.xmlLocalizedStringNodes[j].id, val);
			}
			localizedContent.Add(selLang, localizedContentLang);
		}
	}

	public static SystemLanguage GetApplicationSystemLanguage(){

		string locale = "English";
		try
		{
			AndroidJavaClass cls_Locale = new AndroidJavaClass("java/util/Locale");
			AndroidJavaObject objLocale = cls_Locale.CallStatic<AndroidJavaObject>("getDefault");
			AndroidJavaObject objUS = cls_Locale.GetStatic<AndroidJavaObject>("US");
			// The display language is requested in the US locale so the name comes back in
			// English, such as "German", which matches a SystemLanguage member name.
			locale = objLocale.Call<string>("getDisplayLanguage", objUS);
		}catch{
			// Off Android the Java call throws, and Unity's own system language is used instead.
			return Application.systemLanguage;
		}

		SystemLanguage language;
		try{
			language = (SystemLanguage)Enum.Parse(typeof(SystemLanguage), locale);
		}catch{
			// An unparseable name becomes Unknown, which init then maps to "en".
			language = SystemLanguage.Unknown;
		}
		return language;
	}

	public void init(string currentLanguage) {
		// Creating a new table each time lets init run again on a language change without
		// duplicate-key errors from initStrings.
		localizedContent = new Dictionary<string, Dictionary<string, string>>();
		initStrings();
		string tempLanguage;
		if(unityLanguages.TryGetValue(currentLanguage, out tempLanguage)) //translate to selected language set in app (for example system preferences)
		{
			_currentLanguage = tempLanguage;
		}
		else 
		{
			_currentLanguage = "en";
		}
	}
}
