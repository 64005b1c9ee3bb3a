/*
 * Keeps a queue of index items in memory and mirrors it in storage through the global main model's
 * IndexQueueItemModelManager, which is looked up on each call. Add merges a new item with earlier
 * ones for the same model manager and ModelID, appends it and stores it. Removals pass through
 * OnRemove, which deletes the stored row. Each member locks on the instance, and nested calls from
 * Add re-enter the same lock.
 */
using System;
using System.Collections;
using Minevan.Rentalin.Server.Data;
#region Minevan.Rentalin.Server.Collections Classes

namespace Minevan.Rentalin.Server.Collections {
	/// <summary>Thread-safe collection of index queue items.</summary>
	public class SgSrvIndexQueueModelArrayList:CollectionBase
	{

		public SgSrvIndexQueueModelArrayList()
		{
		}

//###################################################################
//
//	PROPERTIES
//
//###################################################################
		/// <summary>Gibt ein Index-Queue-Element zurück bzw. setzt dieses.</summary>
		public SgSrvIndexQueueItemModel this [int index]
		{
			get
			{
				lock(this)
				{
					return (SgSrvIndexQueueItemModel)List[index];
				}
			}
			set
			{
				lock(this)
				{
					List[index]=value;
				}
			}
		}


//###################################################################
//
//	KLASSENMETHODEN
//
//###################################################################
		/// <summary>Delete from database.</summary>
		public void ClearFromDatabase()
		{
			lock(this)
			{
				// Clears storage only; items in memory remain.
				SgSrvMainModel.MainModel.IndexQueueItemModelManager.DeleteAll();
			}
		}

		/// <summary>
		/// Adds an index queue item to the collection and to the database,
		/// merging it with queued entries for the same model.
		/// </summary>
		/// <param name="aIndexItem">Index queue item to add</param>
		public void Add(SgSrvIndexQueueItemModel aIndexItem)
		{
			lock(this)
			{
				bool bOk=true;
				bool bSkip=false;
				// Walks from the newest item back, so removing at i leaves the indexes still to be
				// visited in place. A queued delete stops the walk, and the new item is appended
				// after it.
				for (int i=List.Count-1; i>=0 && bOk!=false;i--)
				{
					// Casting to object forces a reference comparison, so equal ModelIDs under
					// different managers never merge.
					if ((object)this[i].ModelManager==(object)aIndexItem.ModelManager && this[i].ModelID==aIndexItem.ModelID )
					{
						if (this[i].UpdateType==Core.Data.DxModelUpdateType.UPDATETYPE_DELETE)
						{
							bOk=false;
						}
						else if (aIndexItem.UpdateType==Core.Data.DxModelUpdateType.UPDATETYPE_INSERT)
						{
							//Skip
							bOk=false;
							// Example: a new INSERT for model 7, with an UPDATE of 7 already
							// queued, is dropped and nothing is stored.
							bSkip=true;
						}
						else
						{
							// A non-insert replaces the older item; RemoveAt calls OnRemove, which
							// deletes its stored row.
							this.RemoveAt(i);
						}
					}
				}

				if (bSkip==true)
				{
					return;
				}

				//Add to collection
				List.Add(aIndexItem);

				//Add to the queue file
				SgSrvMainModel.MainModel.IndexQueueItemModelManager.AddModel(aIndexItem);
			}
		}
		/// <summary>
		/// Runs before CollectionBase removes the element, so the stored row is deleted by the
		/// item's ID first.
		/// </summary>
		protected override void OnRemove(int index,object value)
		{
			lock(this)
			{
				//Get Model
				Core.Data.DxModel oModel = (Core.Data.DxModel) value;

				//Remove from the queue file
				SgSrvMainModel.MainModel.IndexQueueItemModelManager.RemoveModel(oModel.ID);

				//Remove from collection
				base.OnRemove(index,value);
			}
		}
		protected override void OnValidate(object value)
		{
			lock(this)
			{
				base.OnValidate(value);
			
				if(!(value is SgSrvIndexQueueItemModel))
				{
					throw new ArgumentException("Collection only supports SgSrvIndexQueueItemModel objects.");
				}
			}
		}

		/// <summary>
		/// Returns the earliest unprocessed item, or null when every item is processed or the list
		/// is empty.
		/// </summary>
		public SgSrvIndexQueueItemModel GetNextToProcess()
		{
			lock(this)
			{
				foreach(SgSrvIndexQueueItemModel m in this)
				{
					if (!m.Processed)
					{
						return m;
					}
				}
				return null;
			}
		}

		public bool MoreToProcess
		{
			get
			{
				lock(this)
				{
					foreach(SgSrvIndexQueueItemModel m in this)
					{
						if (!m.Processed)
						{
							return true;
						}
					}
					return false;
				}
			}
		}

		/// <summary>
		/// False for an empty list.
		/// </summary>
		public bool HasProcessed
		{
			get
			{
				lock(this)
				{
					foreach(SgSrvIndexQueueItemModel m in this)
					{
						if (m.Processed)
						{
							return true;
						}
					}
					return false;
				}
			}
		}

		public bool HasNotProcessed
		{
			get
			{
				lock(this)
				{
					return MoreToProcess;
				}
			}
		}

//###################################################################
//
//		DATABASE METHODS
//
//###################################################################
		/// <summary>LoadFromDatabase.</summary>
		public void LoadFromDatabase()
		{
			lock(this)
			{
				//Fill collection
				System.Collections.IList list=SgSrvMainModel.MainModel.IndexQueueItemModelManager.GetModels();
				// Loaded rows go in through List.Add, so they are validated but neither merged nor
				// written back, and items already in the list are kept.
				foreach(SgSrvIndexQueueItemModel m in list)
				{
					List.Add(m);
				}
			}
		}
	}
//#######################################################################
}
#endregion
