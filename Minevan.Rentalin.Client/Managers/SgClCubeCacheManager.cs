/*
 * Keeps an in-memory table of cube summaries (ID, name, CRC) keyed by cube ID and stores it in an
 * XML file inside the given folder. LoadCubeCache reads the file's "Cubes" section into the table,
 * or writes a new file from the current table when none exists. UpdateCacheFromModels copies the
 * main model's cube models into the table, and SaveConfigFile writes the table back, leaving out
 * cubes the block download manager lists for the cube type. CrcVerify compares a cube's CRC with
 * the stored copy. Changes to the table stay in memory until SaveConfigFile runs.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Xml;
using Minevan.Core.App;
using Minevan.Core.Data;
using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Common.Data;

namespace Minevan.Rentalin.Client.Managers
{
	public class SgClCubeCacheManager
	{
		protected string mCacheFilePath;
		protected Hashtable mCubeHashtable;

		public SgClCubeCacheManager(string aCacheFilePath)
		{
			// The file name is joined with a fixed backslash, so the folder is expected without a
			// trailing separator.
			mCacheFilePath		= aCacheFilePath+"\\MinevanRentalinCubeModelCache.xml";
			mCubeHashtable	= new Hashtable();
		}

		public void UpdateCacheFromModels()
		{
            SgMainModel lModel = (SgMainModel)SgClApplication.Application.MainModel;
            ISgCubeModelManager lManager = lModel.CubeModelManager;
            IList lCubeModels = lManager.GetModels();

			// The Count check only skips an empty loop. Add and Edit each fall back to the other,
			// so the Exists test just picks the direct path.
			if (lCubeModels.Count > 0)
			{
				foreach(SgCubeModel lCubeModel in lCubeModels)
				{
					if (ExistsCubeInCache(lCubeModel))
					{
						EditCubeInCache(lCubeModel);
					}
					else
					{
						AddCubeToCache(lCubeModel);
					}
				}
			}
		}

		/// <summary>
		/// Only element children named "Cubes" under the root are read, and the root's name is not
		/// checked. When the file is missing, it is created from the current table (empty on a
		/// first run), so later loads find a file.
		/// </summary>
		public void LoadCubeCache()
		{
			if(File.Exists(mCacheFilePath))
			{
				XmlDocument doc = new XmlDocument();
				doc.Load(mCacheFilePath);
				
				for(int i=0; i < doc.DocumentElement.ChildNodes.Count; i++)
				{
					XmlNode childNode = doc.DocumentElement.ChildNodes[i];

					if(childNode.NodeType == XmlNodeType.Element)
					{
						XmlElement element = (XmlElement)childNode;

						if (element.Name == "Cubes")
						{
							LoadCubeCache(element);
						}
					}
				}
			}
			else
			{
				this.SaveConfigFile();
			}
		}

		/// <summary>
		/// A cube whose ID is already in the table replaces the entry, so when an ID repeats in the
		/// file the last element wins.
		/// </summary>
		public void LoadCubeCache(XmlElement aElement)
		{
			for(int i=0; i < aElement.ChildNodes.Count; i++)
			{
				XmlNode childNode = aElement.ChildNodes[i];

				if(childNode.NodeType == XmlNodeType.Element)
				{
					XmlElement lElement = (XmlElement)childNode;
					if (lElement.Name == "Cube")
					{
						SgCubeModel lCubeModel = new SgCubeModel(lElement, null);
						if(!mCubeHashtable.ContainsKey(lCubeModel.ID))
						{
							mCubeHashtable.Add(lCubeModel.ID,lCubeModel);
						}
						else
						{
							mCubeHashtable[lCubeModel.ID] = lCubeModel;
						}
					}
				}
			}
		}
		
		public void SaveConfigFile()
		{
			XmlDocument document = new XmlDocument();

			document.LoadXml("<MinevanSageCubeModelCache/>");

			XmlNode cubesNode = document.CreateElement("Cubes");

			this.SerializeCubeCache(cubesNode);

			document.DocumentElement.AppendChild(cubesNode);

			// The writer creates the file or overwrites it. WriteStartDocument(true) marks the
			// declaration standalone.
			XmlTextWriter newdoc = new XmlTextWriter(mCacheFilePath, Encoding.UTF8);
			newdoc.Formatting = Formatting.Indented;
            newdoc.WriteStartDocument(true);
			document.WriteTo(newdoc);
			newdoc.Close();
		}

		protected void SerializeCubeCache(XmlNode aNode)
		{
			XmlElement	lElement;
			// IDs found in this table are left out of the file but stay in memory. The foreach
			// casts every cache key to int, so cube IDs are expected to be ints.
			Hashtable lEnqueuedCubeHashtable	= SgClApplication.Application.BlockDownloadManager.GetModelsForType(SgDownloadModelType.CUBE);
			foreach(int lCubeModelID in mCubeHashtable.Keys)
			{
				if(!lEnqueuedCubeHashtable.ContainsKey(lCubeModelID))
				{
					SgCubeModel lCubeModel	= (SgCubeModel)mCubeHashtable[lCubeModelID];
					lElement				= lCubeModel.Serialize(aNode);
					aNode.AppendChild(lElement);
				}
			}
		}

		public bool ExistsCubeInCache(SgCubeModel aCubeModel)
		{
			return mCubeHashtable.ContainsKey(aCubeModel.ID);
		}

		/// <summary>
		/// The cache stores a new SgCubeModel holding only ID, Name and Crc, never the caller's
		/// object, so later changes to the passed model do not reach the cache.
		/// </summary>
		public void AddCubeToCache(SgCubeModel aCubeModel)
		{
			if (!mCubeHashtable.ContainsKey(aCubeModel.ID))
			{
				SgCubeModel lCubeModel	= new SgCubeModel(aCubeModel.ID);
				lCubeModel.Name			= aCubeModel.Name;
				lCubeModel.Crc			= aCubeModel.Crc;
				mCubeHashtable.Add(aCubeModel.ID,lCubeModel);
			}
			else
			{
				this.EditCubeInCache(aCubeModel);
			}

		}

		/// <summary>
		/// Like AddCubeToCache, this stores a fresh copy with only ID, Name and Crc. A missing ID
		/// is added instead.
		/// </summary>
		public void EditCubeInCache(SgCubeModel aCubeModel)
		{
			if (mCubeHashtable.ContainsKey(aCubeModel.ID))
			{
				SgCubeModel lCubeModel	= new SgCubeModel(aCubeModel.ID);
				lCubeModel.Name			= aCubeModel.Name;
				lCubeModel.Crc			= aCubeModel.Crc;
				mCubeHashtable[aCubeModel.ID] = lCubeModel;
			}
			else
			{
				this.AddCubeToCache(aCubeModel);
			}

		}

		public void RemoveCubeFromCache(SgCubeModel aCubeModel)
		{
			if (mCubeHashtable.ContainsKey(aCubeModel.ID))
			{
				mCubeHashtable.Remove(aCubeModel.ID);
			}
		}

		/// <summary>
		/// Returns false when the cube is not cached; otherwise the stored and given Crc values are
		/// compared with Equals.
		/// </summary>
		public bool CrcVerify(SgCubeModel aCubeModel)
		{
			return (this.ExistsCubeInCache(aCubeModel)
				&&((SgCubeModel)mCubeHashtable[aCubeModel.ID]).Crc.Equals(aCubeModel.Crc));
		}

	}
}
