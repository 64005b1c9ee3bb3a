/*
 * Keeps the cube index queue in a UTF-8 text file in the application's base directory instead of a
 * database table, one SgSrvIndexQueueCubeModel per line in the form written by
 * GetAttributesString. Adding appends a line; changing one entry or the processed flags reads the
 * whole file, edits the lines in memory and rewrites it, deleting the file once no line is left.
 * Entries are found by their "id;" prefix or by the ";true;" or ";false;" marker of the processed
 * field. Each operation locks this instance so its reads and rewrites don't interleave.
 */
using System;
using System.Collections;
using System.Data;
using System.Xml;
using System.IO;
using System.Text;

using Minevan.Core.App;
using Minevan.Core.Data;
using Minevan.Rentalin.Server.App;
using Minevan.Rentalin.Common.Data;


namespace Minevan.Rentalin.Server.Data
{
	public class SgSrvIndexQueueCubeModelManager : SgSrvModelManager
	{
		/// <summary>
		/// Full path of the queue file, fixed at construction from the lower-cased table name, e.g.
		/// the base directory plus "\indexqueuecube" for the default.
		/// </summary>
		protected string mFilePath;
		protected string mDbTableName;

		/// <summary>
		/// The table name only names things: it sets the file name (lower-cased) and the serialized
		/// names (as given, with "s" appended for the collection).
		/// </summary>
		public SgSrvIndexQueueCubeModelManager(string tableName)
		{		
			mDbTableName = tableName;
			mFilePath = AppDomain.CurrentDomain.BaseDirectory + "\\" + DbTableName;
		}
		public SgSrvIndexQueueCubeModelManager()
			:this("IndexQueueCube")
		{}
		#region SgSrvModelManager Members

		public override string ModelManagerSerializableName 
		{
			get {return mDbTableName + "s";}
		}

		public override string ModelSerializableName 
		{
			get {return mDbTableName;}
		}

		public override string DbTableName
		{
			get {return mDbTableName.ToLower();}
		}

		/// <summary>
		/// An ID of 0 means unassigned: it becomes 1 when no file exists, otherwise one more than
		/// the ID on the last line, e.g. a last line "7;Added;false;42" gives 8. The cast throws
		/// for any model that is not a queue entry.
		/// </summary>
		public override void AddModel( DxModel aModel)
		{
			lock(this)
			{
				if (aModel.ID == 0)
					aModel.ID = !File.Exists(mFilePath) ? 1 : GetNewIDFromFile();

				SgSrvIndexQueueCubeModel mIndexQueueCubeModel = (SgSrvIndexQueueCubeModel) aModel;

				StreamWriter mWriter = new StreamWriter(mFilePath, true, Encoding.UTF8);
				mWriter.WriteLine(mIndexQueueCubeModel.GetAttributesString());
				mWriter.Close();
			}
		}
		public void DeleteAll()
		{
			lock(this)
			{
				if(File.Exists(mFilePath))
					File.Delete(mFilePath);
			}
		}
		/// <summary>
		/// Drops only the first line with this ID; the semicolon in the prefix keeps ID 1 from
		/// matching a line that starts with "12;". The file is rewritten only if a line was
		/// dropped, and deleted if that was the last one.
		/// </summary>
		public override void RemoveModel(int aID)
		{
			lock(this)
			{
				if(!File.Exists(mFilePath))
					return;

				ArrayList mLines = new ArrayList();
				StreamReader mReader = new StreamReader(mFilePath,Encoding.UTF8);
				string mLine = "";
				bool mModelRemoved = false;

				while((mLine = mReader.ReadLine()) != null)
				{
					if(!mModelRemoved && mLine.StartsWith(""+aID+";"))
					{
						mModelRemoved = true;
						continue;
					}
					mLines.Add(mLine);
				}
				mReader.Close();

				if(mModelRemoved)
				{
					if(mLines.Count==0 && File.Exists(mFilePath))
					{
						File.Delete(mFilePath);
						return;
					}
					StreamWriter mWriter = new StreamWriter(mFilePath,false,Encoding.UTF8);
					foreach(string mItem in mLines)
					{
						mWriter.WriteLine(mItem);
					}
					mWriter.Close();
				}
			}
		}

		/// <summary>
		/// Replaces the first line whose ID matches with the model's current line form; if no line
		/// matches or no file exists, the entry is not added and nothing is written.
		/// </summary>
		public override void UpdateModel(DxModel aModel)
		{
			lock(this)
			{
				if(!File.Exists(mFilePath))
					return;

				SgSrvIndexQueueCubeModel mModelToUpdate = (SgSrvIndexQueueCubeModel) aModel;
				ArrayList mLines = new ArrayList();
				StreamReader mReader = new StreamReader(mFilePath,Encoding.UTF8);
				string mLine = "";
				bool mModelUpdated = false;

				while((mLine = mReader.ReadLine()) != null)
				{
					if(!mModelUpdated && mLine.StartsWith(""+aModel.ID+";"))
					{
						mModelUpdated = true;
						mLines.Add(mModelToUpdate.GetAttributesString());
					}
					else
					{
						mLines.Add(mLine);
					}
				}
				mReader.Close();

				if(mModelUpdated)
				{
					if(mLines.Count==0 && File.Exists(mFilePath))
					{
						File.Delete(mFilePath);
						return;
					}
					StreamWriter mWriter = new StreamWriter(mFilePath,false,Encoding.UTF8);
					foreach(string mItem in mLines)
					{
						mWriter.WriteLine(mItem);
					}
					mWriter.Close();
				}
			}
		}
		
		public override DxModel GetModelFromDataRow(DataRow aRow)
		{
			return new SgSrvIndexQueueCubeModel(aRow);
		}

		public override SgModel GetModelFromXmlElement(System.Xml.XmlElement aElement)
		{
			return new SgSrvIndexQueueCubeModel(aElement, null);
		}

		/// <summary>
		/// Returns every entry in file order; a read or parse error is logged and the entries read
		/// before it are still returned.
		/// </summary>
		public override IList GetModels()
		{
			lock(this)
			{	
				ArrayList mModels = new ArrayList();
				try
				{
					if(!File.Exists(mFilePath))
						return mModels;

					StreamReader mReader = new StreamReader(mFilePath,Encoding.UTF8);
					string mLine = "";
					while((mLine = mReader.ReadLine()) != null)
					{
						mModels.Add( new SgSrvIndexQueueCubeModel(mLine));
					}
					mReader.Close();					
				}
				catch(Exception exc)
				{
					SgSrvApplication.Application.Log.Write(this, "Exception: " + exc , DxLogLevel.Error);
				}
				return mModels;
			}
		}

		public override SgSearchItemType SearchItemType 
		{
			get { return SgSearchItemType.Folder; }
		}

		public override string GetObjectPath(int aID)
		{
			return "";
		}

		/// <summary>
		/// Marks one entry processed; the file is rewritten only when the first line with this ID
		/// was unprocessed.
		/// </summary>
		public void ChangeNotProcessedToProcessed(int aID)
		{
			lock(this)
			{
				if(!File.Exists(mFilePath))
					return;

				ArrayList mLines = new ArrayList();
				StreamReader mReader = new StreamReader(mFilePath,Encoding.UTF8);
				string mLine = "";
				bool mModelUpdated = false;

				while((mLine = mReader.ReadLine()) != null)
				{
					if(!mModelUpdated && mLine.StartsWith(""+aID+";"))
					{
						// IndexOf gives -1 when the marker is absent, and position 0 cannot hold
						// it because the line starts with the ID; breaking here leaves the update
						// flag false, so nothing is written.
						if(mLine.IndexOf(";false;") <=0 )// If it is processed, the process will not be executed again.
							break;							
						mModelUpdated = true;
						mLines.Add(mLine.Replace(";false;",";true;"));
					}
					else
					{
						mLines.Add(mLine);
					}
				}
				mReader.Close();

				if(mModelUpdated)
				{
					if(mLines.Count==0 && File.Exists(mFilePath))
					{
						File.Delete(mFilePath);
						return;
					}
					StreamWriter mWriter = new StreamWriter(mFilePath,false,Encoding.UTF8);
					foreach(string mItem in mLines)
					{
						mWriter.WriteLine(mItem);
					}
					mWriter.Close();
				}
			
			}
		}

		/// <summary>
		/// Mirror of ChangeNotProcessedToProcessed: puts one processed entry back to unprocessed,
		/// and leaves the file untouched if that entry is not processed.
		/// </summary>
		public void ChangeProcessedToNotProcessed(int aID)
		{
			lock(this)
			{
				if(!File.Exists(mFilePath))
					return;

				ArrayList mLines = new ArrayList();
				StreamReader mReader = new StreamReader(mFilePath,Encoding.UTF8);
				string mLine = "";
				bool mModelUpdated = false;

				while((mLine = mReader.ReadLine()) != null)
				{
					if(!mModelUpdated && mLine.StartsWith(""+aID+";"))
					{
						if(mLine.IndexOf(";true;") <=0 )// If it is not processed, there is nothing to revert.
							break;							
						mModelUpdated = true;
						mLines.Add(mLine.Replace(";true;",";false;"));
					}
					else
					{
						mLines.Add(mLine);
					}
				}
				mReader.Close();

				if(mModelUpdated)
				{
					if(mLines.Count==0 && File.Exists(mFilePath))
					{
						File.Delete(mFilePath);
						return;
					}
					StreamWriter mWriter = new StreamWriter(mFilePath,false,Encoding.UTF8);
					foreach(string mItem in mLines)
					{
						mWriter.WriteLine(mItem);
					}
					mWriter.Close();
				}
			
			}
		}
		/// <summary>
		/// Marks every unprocessed entry as processed in one rewrite; if none was unprocessed, the
		/// file is not written.
		/// </summary>
		public void ChangeNotProcessedItems()
		{
			lock(this)
			{
				if(!File.Exists(mFilePath))
					return;

				ArrayList mLines = new ArrayList();
				StreamReader mReader = new StreamReader(mFilePath,Encoding.UTF8);
				string mLine = "";
				bool mModelUpdated = false;

				while((mLine = mReader.ReadLine()) != null)
				{
					if(mLine.IndexOf(";false;") >0)
					{
						mModelUpdated = true;
						mLines.Add(mLine.Replace(";false;",";true;"));
					}
					else
					{
						mLines.Add(mLine);
					}
				}
				mReader.Close();

				if(mModelUpdated)
				{
					if(mLines.Count==0 && File.Exists(mFilePath))
					{
						File.Delete(mFilePath);
						return;
					}
					StreamWriter mWriter = new StreamWriter(mFilePath,false,Encoding.UTF8);
					foreach(string mItem in mLines)
					{
						mWriter.WriteLine(mItem);
					}
					mWriter.Close();
				}
			
			}
		}
		/// <summary>
		/// Resets every processed entry to unprocessed in one rewrite.
		/// </summary>
		public void ChangeProcessedItems()
		{
			lock(this)
			{
				if(!File.Exists(mFilePath))
					return;

				ArrayList mLines = new ArrayList();
				StreamReader mReader = new StreamReader(mFilePath,Encoding.UTF8);
				string mLine = "";
				bool mModelUpdated = false;

				while((mLine = mReader.ReadLine()) != null)
				{
					if(mLine.IndexOf(";true;") >0 )
					{
						mModelUpdated = true;
						mLines.Add(mLine.Replace(";true;",";false;"));
					}
					else
					{
						mLines.Add(mLine);
					}
				}
				mReader.Close();

				if(mModelUpdated)
				{
					if(mLines.Count==0 && File.Exists(mFilePath))
					{
						File.Delete(mFilePath);
						return;
					}
					StreamWriter mWriter = new StreamWriter(mFilePath,false,Encoding.UTF8);
					foreach(string mItem in mLines)
					{
						mWriter.WriteLine(mItem);
					}
					mWriter.Close();
				}
			}
		}
		/// <summary>
		/// Removes all processed entries and keeps the unprocessed ones in their order; the file is
		/// deleted when every entry was processed.
		/// </summary>
		public void DeleteExecutedItems()
		{
			lock(this)
			{
				if(!File.Exists(mFilePath))
					return;

				ArrayList mLines = new ArrayList();
				StreamReader mReader = new StreamReader(mFilePath,Encoding.UTF8);
				string mLine = "";
				bool mModelRemoved = false;

				while((mLine = mReader.ReadLine()) != null)
				{
					if(mLine.IndexOf(";true;") >0 )
					{
						mModelRemoved = true;
						continue;
					}
					mLines.Add(mLine);
				}
				mReader.Close();

				if(mModelRemoved)
				{
					if(mLines.Count==0 && File.Exists(mFilePath))
					{
						File.Delete(mFilePath);
						return;
					}
					StreamWriter mWriter = new StreamWriter(mFilePath,false,Encoding.UTF8);
					foreach(string mItem in mLines)
					{
						mWriter.WriteLine(mItem);
					}
					mWriter.Close();
				}
			}
		}

		/// <summary>
		/// Returns the unprocessed entries in file order, parsed from their lines; errors are
		/// logged as in GetModels.
		/// </summary>
		public IList GetNotExecutedItems()
		{
			lock(this)
			{	
				ArrayList mModels = new ArrayList();
				try
				{
					if(!File.Exists(mFilePath))
						return mModels;

					StreamReader mReader = new StreamReader(mFilePath,Encoding.UTF8);
					string mLine = "";
					while((mLine = mReader.ReadLine()) != null)
					{
						if(mLine.IndexOf(";false;") >0 )
						{	
							mModels.Add( new SgSrvIndexQueueCubeModel(mLine));
						}
					}
					mReader.Close();					
				}
				catch(Exception exc)
				{
					SgSrvApplication.Application.Log.Write(this, "Exception: " + exc , DxLogLevel.Error);
				}
				return mModels;
			}
		}
		/// <summary>
		/// Same as GetNotExecutedItems but for processed entries.
		/// </summary>
		public IList GetExecutedItems()
		{
			lock(this)
			{	
				ArrayList mModels = new ArrayList();
				try
				{
					if(!File.Exists(mFilePath))
						return mModels;

					StreamReader mReader = new StreamReader(mFilePath,Encoding.UTF8);
					string mLine = "";
					while((mLine = mReader.ReadLine()) != null)
					{
						if(mLine.IndexOf(";true;") >0 )
						{	
							mModels.Add( new SgSrvIndexQueueCubeModel(mLine));
						}
					}
					mReader.Close();					
				}
				catch(Exception exc)
				{
					SgSrvApplication.Application.Log.Write(this, "Exception: " + exc , DxLogLevel.Error);
				}
				return mModels;
			}
		}

		/// <summary>
		/// Takes the ID before the first semicolon on the last line and adds one, so a new ID
		/// follows the last entry in the file rather than the highest ID. The lock is re-entered
		/// when AddModel calls this, which .NET monitors allow.
		/// </summary>
		private int GetNewIDFromFile()
		{
			lock(this)
			{			
				if(!File.Exists(mFilePath))
					return 1;
				StreamReader mReader = new StreamReader(mFilePath, Encoding.UTF8);

				string mLine = "";
				string mLastLine = "";
				while((mLine = mReader.ReadLine() )!= null)
				{
					mLastLine = mLine;
				}
				mReader.Close();
				return (Int32.Parse(mLastLine.Substring(0,mLastLine.IndexOf(";")) ) + 1);
			}
		}
		#endregion // END SgSrvModelManager Members

	}
}
