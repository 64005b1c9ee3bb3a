/*
 * Checks the server for updates on a background thread and applies each update through an action
 * controller. The constructor reads the interval in seconds from configuration, converts it to
 * milliseconds, builds the controller and creates a thread that has not started yet. Start
 * launches the thread and Stop interrupts it. On each loop pass, LoadUpdates is called, then the
 * thread sleeps for the interval. LoadUpdates returns at once when working offline or when a run
 * is already in progress. Otherwise it fetches the update list and executes each update, logging a
 * failing update and carrying on with the rest.
 */
using System;
using System.Xml;
using System.Threading;
using Minevan.Core.App;
using Minevan.Core.Data;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Client.UpdateActions;

namespace Minevan.Rentalin.Client.Managers
{
	/// <summary>
	/// Summary description for SgClUpdateManager.
	/// </summary>
	public class SgClUpdateManager
	{
		protected Thread mThread;
		protected int mUpdateInterval;
		protected SgClUpdateActionController mActionController;
		protected bool mIsUpdating;

		public SgClUpdateManager()
		{
			SgClApplication.Application.Log.Write( this, "Update manager initialized", DxLogLevel.Info );
			// int.Parse throws if the configured value is not an integer, so the manager cannot be
			// constructed in that case.
			mUpdateInterval = int.Parse( SgClApplication.Application.ConfigurationReader[ "UpdateInterval" ] );
			SgClApplication.Application.Log.Write( this, "Update should run every {0} seconds", DxLogLevel.Info, mUpdateInterval );
			// Thread.Sleep takes milliseconds, so an interval of 300 seconds becomes 300000 here.
			mUpdateInterval = mUpdateInterval * 1000;
			this.InitializeActionController();
			this.InitializeUpdateThread();
		}

		public void Start()
		{
			mThread.Start();
		}

		public void Stop()
		{
			// Interrupt raises ThreadInterruptedException when the thread next blocks, normally in
			// Thread.Sleep, which ends the loop through the outer catch in ProcessThread.
			mThread.Interrupt();
		}

		protected void InitializeActionController()
		{
			mActionController = new SgClUpdateActionController();
		}

		protected void InitializeUpdateThread()
		{
			mThread = new Thread( new ThreadStart( this.ProcessThread ) );
			// As a background thread it does not keep the process alive when the application
			// exits.
			mThread.IsBackground = true;
			mIsUpdating = false;
		}

		public void LoadUpdates()
		{
			// se esta trabalhando no modo off-line entao nao procura atualizacoes
			if( SgClApplication.Application.WorkingOffline )
				return;

			// se ja esta em processo de atualizacao imeadiatamente retorna
			if( mIsUpdating )
				return;

			try
			{
				// The flag is reset in the finally block, so a failed fetch or parse does not
				// block every later run.
				mIsUpdating = true;
				SgClApplication.Application.Log.Write( this, "Getting updates from server", DxLogLevel.Info );
				XmlDocument loResult = SgClApplication.Application.CommunicationManager.ExecuteAction( SgActionName.UPDATE_ACTION, null, false );
				// The root element of the server's reply is read as a list, with the instantiator
				// creating the items. The foreach below then casts each item to SgModelUpdate.
				DxXmlSerializableArrayList loUpdates = new DxXmlSerializableArrayList( loResult.DocumentElement,
				                                                                       SgClApplication.Application.Instantiator );
				foreach( SgModelUpdate loUpdate in loUpdates )
					{
					// una actualizacion que falla no detiene las siguientes
					try
						{
						mActionController.ExecuteUpdate( loUpdate );
						}
					catch( Exception e )
						{
						SgClApplication.Application.Log.Write( this, "Update " + loUpdate.ActionName + " failed: \n{0}", DxLogLevel.Error, e );
						}
					}

				if( loUpdates.Count == 0 )
					SgClApplication.Application.Log.Write( this, "Nothing to update", DxLogLevel.Info );
				else
					SgClApplication.Application.Log.Write( this, "Updates gotten from server successfully", DxLogLevel.Info );
				}
			finally
				{
				mIsUpdating = false;
				}
		}

		protected void ProcessThread()
		{
			try
				{
				SgClApplication.Application.Log.Write( this, "Thread started", DxLogLevel.Info );

				while ( true )
					{
					// un fallo al pedir las actualizaciones no detiene el hilo
					try
						{
						this.LoadUpdates();
						}
					catch ( Exception e )
						{
						// Interrupt and abort are rethrown so that they reach the outer catch and
						// stop the thread, instead of being logged as failed loads and followed by
						// another sleep.
						if ( e is ThreadAbortException || e is ThreadInterruptedException )
							throw;
						SgClApplication.Application.Log.Write( this, "Updates could not be loaded: \n{0}", DxLogLevel.Error, e );
						}
					// The sleep comes after the attempt, so the first update check runs as soon as
					// the thread starts.
					Thread.Sleep( mUpdateInterval );
					}
				}
			catch ( Exception e )
				{
				SgClApplication.Application.Log.Write( this, "Thread interrupted", DxLogLevel.Info );

				// An abort is logged only as an interruption. Any other exception, including the
				// interrupt raised by Stop, is also logged in full.
				if ( !( e is ThreadAbortException ) )
					SgClApplication.Application.Log.Write( this, "Exception: \n{0}", DxLogLevel.Info, e );
				}
		}

		public string XmlElementName
		{
			get
			{
				return "DxXmlSerializableArrayList";
			}
		}
	}
}
