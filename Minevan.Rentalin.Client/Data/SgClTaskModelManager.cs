/*
 * Keeps the client's task models, loaded from "Task" elements under "Tasks". The type attribute of
 * each element picks the model subclass that gets built. Tasks can be listed by job, sorted by
 * execution order, or by data mart through that data mart's jobs from the job manager. The
 * breadcrumb is built from the data mart and job names, with the data mart's folder chain in
 * front. New execution IDs can't be made on the client.
 */
using System;
using System.Collections;
using System.Net;
using System.Xml;

using Minevan.Core.Data;

using Minevan.Rentalin.Common;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.App;

namespace Minevan.Rentalin.Client.Data
{
	public class SgClTaskModelManager : SgClModelManager, ISgTaskModelManager
	{
		#region Methods

		public SgClTaskModelManager()
		{
		}

		/// <summary>Execution IDs are given by the server only.</summary>
		public int NewExecutionID(int aJobID) { throw new NotSupportedException(); }

		#region Serialization

		public override String ModelManagerSerializableName
		{
			get
			{
				return "Tasks";
			}
		}

		public override String ModelSerializableName
		{
			get
			{
				return "Task";
			}
		}

		public override SgModel GetModelFromXmlElement(XmlElement aElement)
		{
			// The "type" attribute is parsed case-sensitively, and Enum.Parse throws
			// ArgumentException when the attribute is missing or holds an unknown name.
			SgTaskType lTaskType = (SgTaskType) Enum.Parse(typeof(SgTaskType), aElement.GetAttribute("type"), false);

			// ETL, CUBE and RE_ETL get their own subclasses; any other parsed type gets the plain
			// SgTaskModel.
			switch (lTaskType)
			{
				case SgTaskType.ETL:
					return new SgETLTaskModel(aElement, null);
				case SgTaskType.CUBE:
					return new SgCubeTaskModel(aElement,null);
				case SgTaskType.RE_ETL:
					return new SgRETLTaskModel(aElement,null);
				default:
					return new SgTaskModel(aElement,null);
			}
		}
		#endregion
		#region GetModelsByDataMartID()

		public IList GetModelsByDataMartID(int aDataMartID)
		{
			IList lTasks = this.GetModels();
			
			// Tasks are matched through the data mart's jobs, because a task stores only its
			// JobID.
			IList lJobs = SgMainModel.MainModel.JobModelManager.GetModelsByDataMartID(aDataMartID);
			ArrayList JobIds = new ArrayList();
			if (lJobs.Count > 0)
			{
				foreach (SgJobModel job in lJobs)
				{
					JobIds.Add(job.ID);
				}
			}
			ArrayList lList = new ArrayList();
			
			foreach (SgTaskModel task in lTasks)
			{
				if (JobIds.Contains(task.JobID))
					lList.Add(task);
			}
			return lList;
		}

		#endregion
		
		#region GetModelsByJobID()

		public IList GetModelsByJobID(int aJobID)
		{
			IList lTasks = this.GetModels();
			ArrayList lList = new ArrayList();
			foreach (SgTaskModel task in lTasks)
			{
				if (task.JobID == aJobID)
				{
					lList.Add(task);
				}
			}
			// The result type depends on the match: an empty ArrayList when no task matches,
			// otherwise an object array. Both are IList.
			if (lList.Count == 0)
			{
				return lList;
			}
			else
			{
				ArrayList oList = new ArrayList(lList.Count);
				foreach (SgTaskModel task in lList)
				{
					oList.Add(task.ExecutionOrder);
				}
				Array lExecutionOrders = oList.ToArray();
				Array lSortedTasks = lList.ToArray();

				// Array.Sort sorts the tasks by their ExecutionOrder keys; orders 3, 1, 2 come
				// back as 1, 2, 3. The sort isn't stable, so tasks with equal orders may come out
				// in any relative order.
				Array.Sort(lExecutionOrders,lSortedTasks);
				return lSortedTasks;
			}
		}

		public override void PopulateFromXmlElement(XmlElement aElement)
		{
			// An element not named "Tasks" is ignored and leaves the manager unchanged.
			if (aElement.Name != this.ModelManagerSerializableName)
			{
				return;
			}
			XmlNode lNode;
			XmlElement lElement;
			SgModel lModel ;

			int count = aElement.ChildNodes.Count;
			for (int i = 0; i < count; i++)
			{
				lNode = aElement.ChildNodes[i];
				// Text and comment nodes are skipped, and a null model from the factory isn't
				// added.
				if (lNode is XmlElement)
				{
					lElement = (XmlElement)lNode;
					lModel = this.GetModelFromXmlElement(lElement);
					if (lModel != null)
					{
						this.AddModel((DxModel) lModel) ;
					}
				}
			}
		}
		#endregion

		#region Misc
		public override String GetIconPath(int aID)
		{
			return SgClApplication.Application.ConfigurationReader["ImagesPath"].Replace(@"\",@"\\") + @"\Tarea 16.ico";
		}

		public override String GetObjectPath(int aID)
		{
			string lPath = "";
			SgTaskModel lTaskModel = (SgTaskModel)SgMainModel.MainModel.TaskModelManager.GetModelByID(aID);
			SgJobModel lJobModel = (SgJobModel)SgMainModel.MainModel.JobModelManager.GetModelByID(lTaskModel.JobID);
			SgDataMartModel lDataMartModel = (SgDataMartModel)SgMainModel.MainModel.DataMartModelManager.GetModelByID(lJobModel.DataMartID);
			// The path is "DataMart\Job" and leaves out the task's own name. For example, job
			// "Carga" in data mart "Ventas" inside root folder "BI" gives "BI\Ventas\Carga".
			lPath = lDataMartModel.Name +@"\"+ lJobModel.Name;
		
			int lFolder = lDataMartModel.FolderID;
			while (lFolder != 0)
			{
				SgFolderModel folderActual = (SgFolderModel) SgMainModel.MainModel.FolderModelManager.GetModelByID(lFolder);
				lPath = folderActual.Name +@"\"+ lPath;
				if (folderActual.ParentFolderID == 0)
				{
					break;
				}
				lFolder = folderActual.ParentFolderID;
			}

			if (lPath.Length > 0)
			{
				lPath = @"<SPAN class=""a"">" + WebUtility.HtmlEncode(lPath) + @"</SPAN>" + FillActionSeparator();
			}
			return lPath;
		}
		#endregion

		#region SearchType

		protected override string SearchType
		{
			get
			{
				// Every task kind, not only ETL tasks, reports the ETLTask search type.
				return SgSearchItemType.ETLTask.ToString();
			}
		}

		#endregion
		#region ShowedName()

		public override String ShowedName
		{
			get
			{
				return "Tarea";
			}
		}

		#endregion

		#endregion
	}
}
