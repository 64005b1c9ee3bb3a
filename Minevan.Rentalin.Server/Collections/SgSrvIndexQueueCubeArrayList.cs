/*
 * Holds a queue of index cube entries in memory and mirrors it in storage through an
 * SgSrvIndexQueueCubeModelManager. Add merges a new entry with earlier ones for the same ModelID,
 * appends it and writes it through the manager. Removals pass through OnRemove, which deletes the
 * stored row. Every member takes lock(this), which is re-entrant, so Add can call the indexer and
 * RemoveAt while it holds the lock.
 */
using System;
using System.Collections;
using Minevan.Rentalin.Server.Data;
#region Minevan.Rentalin.Server.Collections Classes

namespace Minevan.Rentalin.Server.Collections {
	/// <summary>Thread-safe collection of index queue cubes.</summary>
	public class SgSrvIndexQueueCubeArrayList:CollectionBase
	{

		/// <summary>
		/// Binds to the manager held by the global main model.
		/// </summary>
		public SgSrvIndexQueueCubeArrayList() : this(SgSrvMainModel.MainModel.IndexQueueCubeModelManager)
		{
		}

//###################################################################
//
//	VARIABLEN
//
//###################################################################
		protected SgSrvIndexQueueCubeModelManager mManager = null;

//###################################################################
//
//	OBJEKTTYP
//
//###################################################################
		/// <summary>Construktor.</summary>
		public SgSrvIndexQueueCubeArrayList(SgSrvIndexQueueCubeModelManager aManager)
		{
			mManager=aManager;
		}

//###################################################################
//
//	PROPERTIES
//
//###################################################################
		/// <summary>Gibt einen Index-Cube zurück bzw. setzt ihn.</summary>
		public SgSrvIndexQueueCubeModel this [int index]
		{
			get
			{
				lock(this)
				{
					return (SgSrvIndexQueueCubeModel)List[index];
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
		///<summary>Leert die Datenbank.</summary>
		public void ClearFromDatabase()
		{
			// Deletes only the stored rows; the in-memory list keeps its entries.
			lock(this)
			{
				mManager.DeleteAll();
			}
		}

		/// <summary>
		/// Adds an index cube to the collection and to the database,
		/// merging it with queued entries for the same model.
		/// </summary>
		/// <param name="aIndexCube">Index cube to add</param>
		public void Add(SgSrvIndexQueueCubeModel aIndexCube)
		{
			lock(this)
			{
				bool bOk=true;
				bool bSkip=false;
				// Scans newest first, so RemoveAt(i) never shifts an index still to be visited.
				// Example: [A:UPDATE, B:UPDATE] plus a new A:UPDATE ends as [B:UPDATE, A:UPDATE].
				for (int i=List.Count-1; i>=0 && bOk!=false;i--)
				{
					if (this[i].ModelID==aIndexCube.ModelID)
					{
						// A queued delete stops the scan, and the new entry is still appended
						// after it.
						if (this[i].UpdateType==Core.Data.DxModelUpdateType.UPDATETYPE_DELETE)
						{
							bOk=false;
						}
						else if (aIndexCube.UpdateType==Core.Data.DxModelUpdateType.UPDATETYPE_INSERT)
						{
							//Skip
							bOk=false;
							// An insert for a model that is already queued is dropped.
							bSkip=true;
						}
						else
						{
							// Otherwise the new entry supersedes this one: OnRemove deletes its
							// stored row and the scan goes on to older entries.
							this.RemoveAt(i);
						}
					}
				}

				if (bSkip==true)
				{
					return;
				}

				//Add to collection
				List.Add(aIndexCube);

				//Add to the queue file
				mManager.AddModel(aIndexCube);
			}
		}
		/// <summary>
		/// CollectionBase calls this before it drops the element, so the stored row is deleted
		/// first.
		/// </summary>
		protected override void OnRemove(int index,object value)
		{
			lock(this)
			{
				//Get Model
				Core.Data.DxModel oModel = (Core.Data.DxModel) value;

				//Remove from the queue file
				mManager.RemoveModel(oModel.ID);

				//Remove from collection
				base.OnRemove(index,value);
			}
		}
		protected override void OnValidate(object value)
		{
			lock(this)
			{
				base.OnValidate(value);
			
				// This check also runs for LoadFromDatabase's List.Add, which keeps the casts in
				// the indexer and loops valid.
				if(!(value is SgSrvIndexQueueCubeModel))
				{
					throw new ArgumentException("Collection only supports SgSrvIndexQueueCubeModel objects.");
				}
			}
		}
		/// <summary>
		/// Returns the first unprocessed entry in queue order, or null; the Processed flag is not
		/// set here.
		/// </summary>
		public SgSrvIndexQueueCubeModel GetNextToProcess()
		{
			lock(this)
			{
				foreach(SgSrvIndexQueueCubeModel m in this)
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
					foreach(SgSrvIndexQueueCubeModel m in this)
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

		public bool HasProcessed
		{
			get
			{
				lock(this)
				{
					foreach(SgSrvIndexQueueCubeModel m in this)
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
				System.Collections.IList list=mManager.GetModels();
				// List.Add skips Add's merge and the write back to storage, and entries already in
				// the list are kept.
				foreach(SgSrvIndexQueueCubeModel m in list)
				{
					List.Add(m);
				}
			}
		}
	}
//#######################################################################
}
#endregion
