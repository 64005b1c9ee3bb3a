/*
 * Client-side versions of the application-level actions. Some work stays local: exit closes the
 * main form, and the first-run step edits this program's own .config file after sending a folder
 * model to the server. Index rebuild and index status requests go to the server through the shared
 * CommunicationManager, and the result is shown in a message box. Operations the client does not
 * carry out either throw NotSupportedException or return null without doing anything.
 */
using System;
using System.Windows.Forms;

using Minevan.Core.UI;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Client.App;

using System.Xml;

namespace Minevan.Rentalin.Client.Actions
{
	/// <summary>
	/// Summary description for SgClApplicationAction.
	/// </summary>
	public class SgClApplicationAction : SgApplicationAction
	{
		public SgClApplicationAction(SgActionName aActionName): base(aActionName)
		{
		}

		/// <summary>
		/// Casts MainForm to a WinForms Form and closes it. Like most handlers here, it returns
		/// null.
		/// </summary>
		override public object ExecuteExit(object aSource, object aData)
		{
			((Form)SgClApplication.Application.MainForm).Close();

			return null;
		}

		override public object ExecuteFirstTime(object aSource, object aData)
		{
			// bool.Parse takes only "true" or "false" in any letter case; a missing key passes
			// null and throws ArgumentNullException, and any other text throws FormatException,
			// before any other work is done.
			bool executed = bool.Parse(System.Configuration.ConfigurationSettings.AppSettings.Get("FirstTimeExecuted"));

			// The rest of the method runs only while the setting reads true; after it finishes,
			// the flag in the config file has been set to "false".
			if (executed == false)
			{
				return null;
			}

			string pExePath = System.Windows.Forms.Application.ExecutablePath;

			// The placeholder name is overwritten two lines down, so the folder model sent to the
			// server carries the CubesDir setting as its name.
			Rentalin.Common.Data.SgFolderModel pFolder = new Rentalin.Common.Data.SgFolderModel(0);
			pFolder.Name = "[Nueva carpeta]";

			string configPath = System.Configuration.ConfigurationSettings.AppSettings.Get("CubesDir");
			pFolder.Name = configPath;
			// Any failure of the server call is swallowed, so the config file is still rewritten
			// and the first-run step does not repeat.
			try 
			{
				SgClApplication.Application.CommunicationManager.ExecuteAction(
					SgActionName.ReportBookModifyFolder,
					pFolder, false);
			}
			catch (Exception)
			{
			}

			XmlDocument doc = null;
			// The config path is the executable path with ".config" appended, e.g. Client.exe
			// gives Client.exe.config.
			string sConfigFile = pExePath + ".config";
			XmlTextReader reader = new XmlTextReader(sConfigFile);
			// With no resolver, the reader does not fetch external resources referenced by the
			// file while loading it.
			reader.XmlResolver = null;
			doc = new XmlDocument();
			doc.Load(reader);
			// The reader is closed before a writer opens the same file further down.
			reader.Close();
			XmlNodeList nodes = doc.SelectNodes("/configuration/appSettings/add");
			XmlElement node = null;
			foreach(XmlNode search in nodes)
			{
				// Every appSettings add element whose key matches is updated, not only the first
				// one.
				if (search.Attributes["key"].Value == "FirstTimeExecuted")
				{
					node = (XmlElement)search;
					node.SetAttribute("value", "false");
				}
			}
			// Overwrites the whole config file with the edited document, which holds the changed
			// flag and all other settings as loaded.
			XmlTextWriter writer = new XmlTextWriter(sConfigFile, null);
			doc.Save(writer);
			writer.Close();

			return null;
		}

		public override object ExecutePauseActivities(object aSource, object aData)
		{
			// Throwing here makes a pause or resume request sent to the client fail loudly instead
			// of being ignored.
			throw new NotSupportedException("Client doesn't pause its own activities");
		}

		public override object ExecuteResumeActivities(object aSource, object aData)
		{
			throw new NotSupportedException("Client doesn't resume its own activities");		
		}

        public override object ExecuteGetIndexFile(object aSource, object aData)
        {
            throw new NotSupportedException("Client doesn't get the indexfile");		
        }

        public override object ExecuteDeleteIndexFile(object aSource, object aData)
        {
            throw new NotSupportedException("Client doesn't order the deletion of the indexfile");		
        }

        public override object ExecuteCheckIndexFile(object aSource, object aData)
        {
            throw new NotSupportedException();		
        }
        public override object ExecuteCheckModelsIndexFile(object aSource, object aData)
        {
            throw new NotSupportedException();
        }
        
        public override object ExecuteDeleteModelsIndexFile(object aSource, object aData)
        {
            throw new NotSupportedException("Client doesn't order the deletion of the indexfile");
        }

        public override object ExecuteGetModelsIndexFile(object aSource, object aData)
        {
            throw new NotSupportedException("Client doesn't get the indexfile");
        }

        public override object ExecuteRecreateIndexes(object aSource, object aData)
        {
            // The confirmation box is shown as soon as ExecuteAction returns; its result is not
            // examined.
            SgClApplication.Application.CommunicationManager.ExecuteAction(
             SgActionName.ApplicationRecreateIndexFiles, null, true);

            MessageBox.Show("Solicitud enviada");

            return null;
        }

        public override object ExecuteGetIndexesState(object aSource, object aData)
        {
            XmlDocument doc = null;

            // The reply's root element is read into a folder model, and the status travels in that
            // model's Name as semicolon-separated fields.
            doc = (XmlDocument)SgClApplication.Application.CommunicationManager.ExecuteAction(
             SgActionName.ApplicationGetIndexFilesState, null, true);

            Rentalin.Common.Data.SgFolderModel pFolder = new Minevan.Rentalin.Common.Data.SgFolderModel(doc.DocumentElement, null);

            // The third field carries the status, e.g. "10;20;75" gives percent 75 and shows
            // "75%", while "10;20;Busy" fails int.Parse, sets percent to -1 and shows the raw text
            // "Busy".
            string[] statuses = pFolder.Name.Split(new char[]{';'});

            int percent = 0;
            try { int.Parse(statuses[0]); }catch (Exception ex) { }
            try { int.Parse(statuses[1]); } catch (Exception ex) { }
            try
            {
                percent = int.Parse(statuses[2]);
            } catch (Exception ex) {
                percent = -1;
            }

            string status = "Índice de búsqueda, estado: ";
            // -1 marks a non-numeric third field, so a literal "-1" also ends up shown as raw
            // text.
            if (percent != -1)
            {
                status += percent + "%";
            }
            else
            {
                status += statuses[2];
            }

            MessageBox.Show(status);
            // Returns false where most handlers in this class return null.
            return false;
        }

        /// <summary>
        /// From here to the end, every override returns null and does nothing on the client, unlike
        /// the throwing overrides above.
        /// </summary>
        public override object ExecuteGetEdition(object aSource, object aData)
        {
            return null;
        }

        public override object ExecuteGetCRCsCubesIndexFile(object aSource, object aData)
        {
            return null;
        }

        public override object ExecuteGetCRCsIndexFile(object aSource, object aData)
        {
            return null;
        }

        public override object ExecuteGetUpdateFile(object aSource, object aData)
        {
            return null;
        }

		public override object ExecuteGetSessionModelUpdateFile(object aSource, object aData)
		{
			return null;
		}
                
        public override object ExecuteGetCRCsModelsIndexFile(object aSource, object aData)
        {
            return null;
        }

        public override object ExecuteCheckCubesIndexFile(object aSource, object aData)
        {
            return null;
        }
        public override object ExecuteDeleteCubesIndexFile(object aSource, object aData)
        {
            return null;
        }

        public override object ExecuteGetCubesIndexFile(object aSource, object aData)
        {
            return null;
        }

        public override object ExecuteReloadUpdateFiles(object aSource, object aData)
        {
            return null;
        }

    }
}
