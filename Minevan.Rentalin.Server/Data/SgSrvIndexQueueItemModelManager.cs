/*
 * Keeps the index queue in a UTF-8 text file in the application base directory, one line per item
 * in the format from SgSrvIndexQueueItemModel.GetAttributesString, rather than in a database
 * table. AddModel appends lines. Every other change reads the whole file into memory, edits the
 * matching lines and writes the file back, deleting it when no line is left. Lines are matched by
 * their id; prefix, and the processed state is found and flipped by plain text search for ;true;
 * and ;false;. Each method that touches the file locks the manager instance, so reads and rewrites
 * made through this object do not interleave.
 */
using System;
using System.Collections;
using System.Data;
using System.Xml;
using System.IO;
using System.Text;

using Minevan.Core.App;
using Minevan.Core.Data;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Server.App;

namespace Minevan.Rentalin.Server.Data
{
	public class SgSrvIndexQueueItemModelManager : SgSrvModelManager
	{		
		/// <summary>
		/// Full path of the queue file: the application base directory string followed by the table
		/// name, with no extension.
		/// </summary>
		protected string mFilePath;

		public SgSrvIndexQueueItemModelManager()
		{
			mFilePath = AppDomain.CurrentDomain.BaseDirectory + DbTableName;		
		}

		#region Identity
		//------------------------------------------------------------
		// Identity
		//------------------------------------------------------------
		public override string ModelManagerSerializableName
		{
			get	{return "IndexQueueItems";}
		}
		public override string ModelSerializableName
		{
			get	{return "IndexQueueItem";}
		}
		public override string DbTableName
		{
			get	{return "indexqueueitem";}
		}
		#endregion 

		#region Model Methods
		//------------------------------------------------------------
		// Model Methods	
		//------------------------------------------------------------
		public override void AddModel(DxModel aModel)
		{
			// GetNewIDFromFile takes this same lock again; Monitor locks are reentrant for the
			// owning thread, so the nested lock does not block.
			lock(this)
			{				
				// Only items without an ID get one: the first item in a missing file gets 1, and
				// later ones get one more than the ID on the last line. An item that already has
				// an ID is written with it as is.
				if(aModel.ID == 0)
				{					
					if(!File.Exists(mFilePath))
						aModel.ID = 1;
					else
						aModel.ID = GetNewIDFromFile();
				}

				SgSrvIndexQueueItemModel zItem = (SgSrvIndexQueueItemModel) aModel;
				
				// Append mode puts the new item on the last line, which is where GetNewIDFromFile
				// reads the highest ID from.
				StreamWriter zWriter = new StreamWriter(mFilePath,true,Encoding.UTF8);
				zWriter.WriteLine(zItem.GetAttributesString());			
				zWriter.Close();
			}
		}

		/// <summary>
		/// Empties the whole queue by deleting the file; the next AddModel then starts IDs at 1
		/// again.
		/// </summary>
		public void DeleteAll()
		{
			lock(this)
			{
				if(File.Exists(mFilePath))
					File.Delete(mFilePath);
			}
		}

		public override void RemoveModel(int aID)
		{
			lock(this)
			{
				//Verifica se existe arquivo
				if(!File.Exists(mFilePath)) return;

				//atualiza arquivo
				ArrayList zLines = new ArrayList();

				//le arquivo
				StreamReader zReader = new StreamReader(mFilePath,Encoding.UTF8);
				string zLine = "";
				bool zHasRemoved = false;
				while((zLine = zReader.ReadLine()) != null)
				{
					// The trailing semicolon stops one ID from matching a longer one: removing 1
					// matches a line starting 1; but not 12;. Only the first matching line is
					// dropped, and every other line is kept in order.
					if((!zHasRemoved)&&(zLine.StartsWith(""+aID+";")))
					{						
						zHasRemoved = true;
					}
					else
					{						
						zLines.Add(zLine);
					}
				}
				zReader.Close();

				//se existia item para ser removido, atualiza arquivo
				if(zHasRemoved)
				{
					//remove arquivo, caso nao exista mais nenhum item na fila
					if(zLines.Count == 0 && File.Exists(mFilePath))
						File.Delete(mFilePath);
					//regrava arquivo
					else
					{
						// Overwrites the file with the kept lines; the file is written only when a
						// line was actually removed.
						StreamWriter zWriter = new StreamWriter(mFilePath,false,Encoding.UTF8);
						foreach(string zItem in zLines)
						{
							zWriter.WriteLine(zItem);					
						}
						zWriter.Close();
					}
				}
			}
		}

		public override void UpdateModel(DxModel aModel)
		{
			lock(this)
			{
				//Verifica se existe arquivo
				if(!File.Exists(mFilePath)) return;

				//monta registro	
				SgSrvIndexQueueItemModel zItem = (SgSrvIndexQueueItemModel) aModel;

				ArrayList zLines = new ArrayList();

				//le arquivo
				StreamReader zReader = new StreamReader(mFilePath,Encoding.UTF8);
				string zLine = "";
				bool zHasUpdated = false;				
				while((zLine = zReader.ReadLine()) != null)
				{
					// The first line with the item's ID is replaced by the item's current
					// attribute line. If no line matches, nothing is added and the file is left as
					// it was.
					if((!zHasUpdated)&&(zLine.StartsWith(""+aModel.ID+";")))
					{						
						zHasUpdated = true;
						zLines.Add(zItem.GetAttributesString());
					}
					else
					{						
						zLines.Add(zLine);
					}
				}
				zReader.Close();

				if(zHasUpdated)
				{
					//remove arquivo, caso nao exista mais nenhum item na fila
					if(zLines.Count == 0 && File.Exists(mFilePath))
						File.Delete(mFilePath);
					//regrava arquivo
					else
					{
						StreamWriter zWriter = new StreamWriter(mFilePath,false,Encoding.UTF8);
						foreach(string zItem1 in zLines)
						{
							zWriter.WriteLine(zItem1);					
						}
						zWriter.Close();
					}
				}
			}
		}
		#endregion
		
		#region Serialization
		//------------------------------------------------------------
		// Serialization
		//------------------------------------------------------------
		public override DxModel GetModelFromDataRow(DataRow aRow)
		{
			// Maps a database row to an item through its row constructor; the queue itself is read
			// from the text file by GetModels.
			return new SgSrvIndexQueueItemModel(aRow);
		}

		public override SgModel GetModelFromXmlElement(XmlElement aElement)
		{
			return new SgSrvIndexQueueItemModel(aElement,null);
		}
		#endregion

		#region Model Retrievers		
		//------------------------------------------------------------
		// Retrieve Models Methods
		//------------------------------------------------------------
		public override IList GetModels()
		{
			lock(this)
			{
				ArrayList zModels = new ArrayList();			
				try
				{
					// A missing file means an empty queue, so an empty list is returned.
					if(!File.Exists(mFilePath)) return zModels;

					//le arquivo
					StreamReader zReader = new StreamReader(mFilePath,Encoding.UTF8);
					string zLine = "";					
					while((zLine = zReader.ReadLine()) != null)
					{
						// Each line goes through the string constructor; a line that does not
						// split into five fields gives an item with default values, not an error.
						zModels.Add(new SgSrvIndexQueueItemModel(zLine));
					}				
					zReader.Close();				
				}
				catch(Exception e)
				{
					// A parse error on a line is logged, and the items read before it are still
					// returned.
					SgSrvApplication.Application.Log.Write(this,"" + "Exception: " + e,DxLogLevel.Error);
				}			

				return zModels;
			}
		}		
		#endregion

		#region SgSearch
		//------------------------------------------------------------
		// SgSearch
		//------------------------------------------------------------
		public override SgSearchItemType SearchItemType{get{return SgSearchItemType.None;}}		
		/// <summary>
		/// Queue items are not search items, so their path is always empty.
		/// </summary>
		public override string GetObjectPath(int aID)
		{
			return "";			
		}		
		#endregion

		#region Custom Methods		
		//------------------------------------------------------------
		// Custom Methods
		//------------------------------------------------------------		
		public void ChangeNotProcessedToProcessed(int aID)
		{
			lock(this)
			{
				//Verifica se existe arquivo
				if(!File.Exists(mFilePath)) return;			

				ArrayList zLines = new ArrayList();

				//le arquivo
				StreamReader zReader = new StreamReader(mFilePath,Encoding.UTF8);
				string zLine = "";
				bool zHasUpdated = false;
				while((zLine = zReader.ReadLine()) != null)
				{
					if((!zHasUpdated)&&(zLine.StartsWith(""+aID+";")))
					{						
						// The first line with the ID decides. If it holds ;false; it is switched
						// to processed. Otherwise the loop stops at break, and because nothing was
						// updated the file is not rewritten.
						if(zLine.IndexOf(";false;") > 0)
						{
							zHasUpdated = true;
							// Replace swaps every ;false; in the line, e.g. 4;TypeName;Add;false;9
							// becomes 4;TypeName;Add;true;9.
							zLines.Add(zLine.Replace(";false;",";true;"));
						}
						else
						{
							break;
						}
					}
					else
					{						
						zLines.Add(zLine);
					}
				}
				zReader.Close();

				//se existia item alterado, atualiza arquivo
				if(zHasUpdated)
				{
					//remove arquivo, caso nao exista mais nenhum item na fila
					if(zLines.Count == 0 && File.Exists(mFilePath))
						File.Delete(mFilePath);
					//regrava arquivo
					else
					{
						StreamWriter zWriter = new StreamWriter(mFilePath,false,Encoding.UTF8);
						foreach(string zItem in zLines)
						{
							zWriter.WriteLine(zItem);					
						}
						zWriter.Close();
					}
				}			
			}
		}
		public void ChangeProcessedToNotProcessed(int aID)
		{
			lock(this)
			{
				//Verifica se existe arquivo
				if(!File.Exists(mFilePath)) return;			

				ArrayList zLines = new ArrayList();

				//le arquivo
				StreamReader zReader = new StreamReader(mFilePath,Encoding.UTF8);
				string zLine = "";
				bool zHasUpdated = false;				
				while((zLine = zReader.ReadLine()) != null)
				{
					if((!zHasUpdated)&&(zLine.StartsWith(""+aID+";")))
					{						
						// Reverse of ChangeNotProcessedToProcessed: only a first matching line
						// that is processed is reset to not processed; any other state stops the
						// scan with no write.
						if(zLine.IndexOf(";true;") > 0)
						{
							zHasUpdated = true;
							zLines.Add(zLine.Replace(";true;",";false;"));
						}
						else
						{
							break;
						}
					}
					else
					{						
						zLines.Add(zLine);
					}
				}
				zReader.Close();

				//se existia item alterado, atualiza arquivo
				if(zHasUpdated)
				{
					//remove arquivo, caso nao exista mais nenhum item na fila
					if(zLines.Count == 0 && File.Exists(mFilePath))
						File.Delete(mFilePath);
					//regrava arquivo
					else
					{
						StreamWriter zWriter = new StreamWriter(mFilePath,false,Encoding.UTF8);
						foreach(string zItem in zLines)
						{
							zWriter.WriteLine(zItem);					
						}
						zWriter.Close();
					}
				}
			}
		}
		public void ChangeNotprocessedItems()
		{
			lock(this)
			{
				//Verifica se existe arquivo
				if(!File.Exists(mFilePath)) return;			

				ArrayList zLines = new ArrayList();

				//le arquivo
				StreamReader zReader = new StreamReader(mFilePath,Encoding.UTF8);
				string zLine = "";
				bool zHasUpdated = false;				
				while((zLine = zReader.ReadLine()) != null)
				{					
					// Marks every not processed line as processed in one pass, whatever its ID;
					// the file is rewritten only if at least one line changed.
					if(zLine.IndexOf(";false;") > 0)
					{
						zHasUpdated = true;
						zLines.Add(zLine.Replace(";false;",";true;"));
					}
					else
					{						
						zLines.Add(zLine);
					}					
				}
				zReader.Close();

				//se existia item alterado, atualiza arquivo
				if(zHasUpdated)
				{
					//remove arquivo, caso nao exista mais nenhum item na fila
					if(zLines.Count == 0 && File.Exists(mFilePath))
						File.Delete(mFilePath);
					//regrava arquivo
					else
					{
						StreamWriter zWriter = new StreamWriter(mFilePath,false,Encoding.UTF8);
						foreach(string zItem in zLines)
						{
							zWriter.WriteLine(zItem);					
						}
						zWriter.Close();
					}
				}
			}
		}
		public void ChangeProcessedItems()
		{
			lock(this)
			{
				//Verifica se existe arquivo
				if(!File.Exists(mFilePath)) return;			

				ArrayList zLines = new ArrayList();

				//le arquivo
				StreamReader zReader = new StreamReader(mFilePath,Encoding.UTF8);
				string zLine = "";
				bool zHasUpdated = false;				
				while((zLine = zReader.ReadLine()) != null)
				{					
					// Reverse pass: every processed line goes back to not processed, and the rest
					// stay as they are.
					if(zLine.IndexOf(";true;") > 0)
					{
						zHasUpdated = true;
						zLines.Add(zLine.Replace(";true;",";false;"));
					}
					else
					{						
						zLines.Add(zLine);
					}					
				}
				zReader.Close();

				//se existia item alterado, atualiza arquivo
				if(zHasUpdated)
				{
					//remove arquivo, caso nao exista mais nenhum item na fila
					if(zLines.Count == 0 && File.Exists(mFilePath))
						File.Delete(mFilePath);
					//regrava arquivo
					else
					{
						StreamWriter zWriter = new StreamWriter(mFilePath,false,Encoding.UTF8);
						foreach(string zItem in zLines)
						{
							zWriter.WriteLine(zItem);					
						}
						zWriter.Close();
					}
				}
			}
		}		
		public void DeleteExecutedItems()
		{
			lock(this)
			{
				//Verifica se existe arquivo
				if(!File.Exists(mFilePath)) return;			

				ArrayList zLines = new ArrayList();

				//le arquivo
				StreamReader zReader = new StreamReader(mFilePath,Encoding.UTF8);
				string zLine = "";
				bool zHasUpdated = false;
				while((zLine = zReader.ReadLine()) != null)
				{					
					// Processed lines are dropped and the others kept in order; if every line was
					// processed the list ends up empty and the file is deleted.
					if(zLine.IndexOf(";true;") > 0)
					{
						zHasUpdated = true;						
					}
					else
					{						
						zLines.Add(zLine);
					}					
				}
				zReader.Close();

				//se existia item para ser removido, atualiza arquivo
				if(zHasUpdated)
				{
					//remove arquivo, caso nao exista mais nenhum item na fila
					if(zLines.Count == 0 && File.Exists(mFilePath))
						File.Delete(mFilePath);
					//regrava arquivo
					else
					{
						StreamWriter zWriter = new StreamWriter(mFilePath,false,Encoding.UTF8);
						foreach(string zItem in zLines)
						{
							zWriter.WriteLine(zItem);					
						}
						zWriter.Close();
					}
				}
			}
		}
		public IList GetNotExecutedItems()
		{
			lock(this)
			{
				ArrayList zModels = new ArrayList();			
				try
				{
					if(!File.Exists(mFilePath)) return zModels;

					//le arquivo
					StreamReader zReader = new StreamReader(mFilePath,Encoding.UTF8);
					string zLine = "";					
					while((zLine = zReader.ReadLine()) != null)
					{
						// Only not processed lines are parsed, in file order.
						if(zLine.IndexOf(";false;") > 0)
						{
							zModels.Add(new SgSrvIndexQueueItemModel(zLine));
						}
					}				
					zReader.Close();				
				}
				catch(Exception e)
				{
					SgSrvApplication.Application.Log.Write(this,"Exception: " + e,DxLogLevel.Error);
				}							

				return zModels;
			}		
		}
		public IList GetExecutedItems()
		{
			lock(this)
			{
				ArrayList zModels = new ArrayList();
				try
				{
					if(!File.Exists(mFilePath)) return zModels;

					//le arquivo
					StreamReader zReader = new StreamReader(mFilePath,Encoding.UTF8);
					string zLine = "";					
					while((zLine = zReader.ReadLine()) != null)
					{
						// Only processed lines are parsed, in file order.
						if(zLine.IndexOf(";true;") > 0)
						{
							zModels.Add(new SgSrvIndexQueueItemModel(zLine));
						}
					}				
					zReader.Close();				
				}
				catch(Exception e)
				{
					SgSrvApplication.Application.Log.Write(this,"Exception: " + e,DxLogLevel.Error);
				}							

				return zModels;
			}		
		}
		#endregion

		#region Private Methods
		//------------------------------------------------------------
		// Private Methods
		//------------------------------------------------------------
		private int GetNewIDFromFile()
		{
			lock(this)
			{
				if(!File.Exists(mFilePath))
					return 1;

				StreamReader zReader = new StreamReader(mFilePath,Encoding.UTF8);
				string zLine = "";
				string zLastLine = "";
				while((zLine = zReader.ReadLine()) != null)
				{
					zLastLine = zLine;
				}				
				zReader.Close();				

				// The id is the text before the first semicolon, so the last line must be a queue
				// line with a number there.
				return int.Parse(zLastLine.Substring(0,zLastLine.IndexOf(";"))) + 1;				
			}
		}		
		#endregion
	}
}
