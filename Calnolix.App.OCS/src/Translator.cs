/*
 * Holds UI strings in several languages, keyed by tag, and returns the one for the current
 * language. readDictionary decrypts a file through FileEncryption, parses
 * dictionary/post/translation elements into DictionaryText entries and collects every language
 * seen. writeDictionary writes the same structure back through an encryption stream and then calls
 * writeMD5ToFile. SingletonTranslator provides one shared instance that forms use for their
 * captions; a tag missing from the table comes back as "Unknown tag".
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Security.Cryptography;
using System.Collections;


namespace Calnolix.App.OCS
{	
	public class Translator
	{
		/// <summary>
		/// Maps each tag string to its DictionaryText; replaced on each read.
		/// </summary>
		private Hashtable textDictionary;
		private string fileName;
		private string language;
		private FileEncryption fileEncryption;
		
		/// <summary>
		/// Languages found while reading; setLanguage accepts only these.
		/// </summary>
		private ArrayList _languages;
		
		public Translator()
		{
			language = "english";
			// The same FileEncryption object serves both reads and writes.
			fileEncryption = new FileEncryption(CalnolixSettings.Secure64BitKey);
			
			textDictionary = new Hashtable();
			_languages = new ArrayList();
			
		}
		
		public void Clear()
		{
			textDictionary.Clear();
			this.Languages.Clear();
		}
		
		public void setLanguage(string lang)
		{
			// An unknown language falls back to english, as does any language set before a
			// dictionary is read, while the list is still empty.
			if (this.Languages.Contains(lang))
			{
				language = lang;
			}
			else
			{
				language = "english";
			}
		}
		
		public string getLanguage()
		{
			return language;
		}
		
		public ArrayList Languages
		{
			get
			{
				return this._languages;
			}
			set
			{
				this._languages = value;
			}
		}
		
		public bool addToDictionary(DictionaryText dictext)
		{
			try
			{
				// Hashtable.Add throws on a duplicate tag, so the first entry for a tag is kept
				// and later ones return false.
				textDictionary.Add(dictext.tag,dictext);
			}
			catch
			{
				Console.WriteLine("unable to add to dictionary");
				return false;
			}
			
			return true;
		}
		
		public bool readDictionary(string file)
		{
			
			this._languages.Clear();
			this.fileName = file;
			this.textDictionary = new Hashtable();
						
			DictionaryText o = new DictionaryText();
			try
            {		
				
				CryptoStream stream = fileEncryption.GetDecryptionStream(file);				
				XmlReader xmlReader = XmlReader.Create(stream);
                
				
				
				
				Console.WriteLine("opening XML file: {0}",file);
				
				while (xmlReader.ReadToFollowing("dictionary"))
				{
					while (xmlReader.ReadToFollowing("post"))
					{
						o = new DictionaryText();
						
						// Each post is read through its own subtree reader, so the search for
						// translation stops at the end of that post.
						XmlReader dictReader = xmlReader.ReadSubtree();
						dictReader.ReadToFollowing("tagname");
						o.tag = dictReader.ReadElementContentAsString();
						Console.WriteLine(o.tag);
															
						while (dictReader.ReadToFollowing("translation"))
						{
							// The language comes from the first attribute of each translation
							// element, which writeDictionary writes as "language".
							string lang = dictReader.GetAttribute(0);
							if (!(this._languages.Contains(lang)))
							{
								this._languages.Add(lang);
							}
							
							string text = dictReader.ReadElementContentAsString();
							// A repeated language within one post overwrites the earlier text.
							o.hText[lang]=text;
						}	
						
						addToDictionary(o);
						
					}//post

				}//dictionary
				
				
				xmlReader.Close();

			}
            catch
			{
				// Any failure while opening, decrypting or parsing returns false.
				Console.WriteLine("Bad XML {0} file",file);
				return false;
			}
			
			this.fileEncryption.Cleanup();

			
			return true;
			
		}
		
		public bool writeDictionary(string File)
		{
			try
			{
				this.fileName = File;
				CryptoStream stream = fileEncryption.GetEncryptionStream(File);
				
				StreamWriter streamWriter = new StreamWriter(stream);
				
				XmlWriterSettings settings = new XmlWriterSettings();
				settings.Indent = true;
				
				XmlWriter xmlTextWriter = XmlWriter.Create(streamWriter, settings);
				try
				{
					xmlTextWriter.WriteStartDocument();
					xmlTextWriter.WriteStartElement("dictionary");
				
					
					foreach (object key in textDictionary.Keys)
					{
						xmlTextWriter.WriteStartElement("post");
						xmlTextWriter.WriteElementString("tagname",key.ToString());
						
						// Entries are looked up again by key.ToString(), which matches because
						// tags are strings.
						foreach (object trans_key in ((DictionaryText)textDictionary[key.ToString()]).hText.Keys)
						{
							xmlTextWriter.WriteStartElement("translation");
							xmlTextWriter.WriteAttributeString("language",trans_key.ToString());
							xmlTextWriter.WriteString(((DictionaryText)textDictionary[key.ToString()]).hText[trans_key].ToString());
							xmlTextWriter.WriteEndElement();
						}
						xmlTextWriter.WriteEndElement();
					}
				
					
					xmlTextWriter.WriteEndElement();
					xmlTextWriter.WriteEndDocument();
				}
				catch (Exception ex)
				{
					throw ex;
				}
				finally
				{
					// Closing the writers flushes the XML into the encryption stream before
					// Cleanup and writeMD5ToFile run.
					xmlTextWriter.Close();
					streamWriter.Close();
				}
				
				this.fileEncryption.Cleanup();
				fileEncryption.writeMD5ToFile(File);
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.Message);
				return false;
			}
			
			
			return true;
		}
		
		public string translate(string tag)
		{
			try
			{
				// A missing tag gives a null entry, and calling lookUp on it throws, which becomes
				// "Unknown tag"; a tag lacking the current language gets DictionaryText's
				// not-found text instead.
				return ((DictionaryText)textDictionary[tag]).lookUp(language);
			}
			catch
			{
				return "Unknown tag";
			}
		}
		
		public string [] getKeys()
		{
			String [] keys = new String[textDictionary.Keys.Count];
			textDictionary.Keys.CopyTo(keys,0);
			return keys;
		}
		
		public string [] getKeyLanguages(string key)
		{
			// An unknown key gives null, and the call on it throws.
			return ((DictionaryText)textDictionary[key]).getKeys();
		}
		
		public string getFileName ()
		{
			return this.fileName;
		}
	}
	
	// this singletonTranslator
	public class SingletonTranslator : Translator
	{
		private SingletonTranslator ()
		{
		}
		
		/// <summary>
		/// The instance lives in a static readonly field of a nested class, so the runtime creates
		/// it once and every caller shares it.
		/// </summary>
		public static SingletonTranslator Instance
		{
			get
			{
				return SingletonCreator.CreatorInstance;
			}
		}
		
		private sealed class SingletonCreator
		{
			public static SingletonTranslator CreatorInstance
			{
				get
				{
					return _instance;
				}
			}
			
			private static readonly SingletonTranslator _instance = new SingletonTranslator();
		}
	}
	
	public class DictionaryText
	{
		public string tag;
		public Hashtable hText;
		
		public DictionaryText()
		{
			hText = new Hashtable();
		}
		
		public string lookUp (string  language)
		{
			try
			{
				// A missing language gives null, whose ToString throws; the catch then returns
				// text such as "english-X.Text not found".
				return hText[language].ToString();
			}
			catch
			{
				return language + "-" + tag + " not found";
			}
		}
		
		public string [] getKeys()
		{
			string [] keys = new string [hText.Keys.Count];
			hText.Keys.CopyTo(keys,0);
			return keys;
		}
	}
}
