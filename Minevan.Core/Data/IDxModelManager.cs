using System;
using System.Collections;

namespace Minevan.Core.Data
{
	/// <summary>
	/// Keeps the models of one kind and tells when they change.
	/// </summary>
	public interface IDxModelManager
	{
		event DxModelUpdateEventHandler ModelAdded;
		event DxModelUpdateEventHandler ModelEdited;
		event DxModelUpdateEventHandler ModelRemoved;

		void AddModel(DxModel aModel);

		void UpdateModel(DxModel aModel);

		/// <summary>
		/// Models are addressed by their int ID here and in GetModelByID.
		/// </summary>
		void RemoveModel(int aID);

		DxModel GetModelByID(int aID);

		IList GetModels();

		IList GetModels(IList aIDs);
	}
}
