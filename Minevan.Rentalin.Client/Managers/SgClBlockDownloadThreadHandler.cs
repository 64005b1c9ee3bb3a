/*
 * Downloads a file that the server splits into blocks, one block at a time, decoding each Base64
 * response and appending the bytes to a local file whose path is stored on the block model. Run
 * works on the model given to the constructor, writes to a new temp file and reports progress to
 * the main form's status bar. StartDownload repeats the same sequence for a model and destination
 * passed in, without status bar text or the pause between blocks. Both stop at the first request
 * exception, "<NULL />" reply or undecodable response, and delete the partial file in that case.
 * Both then ask the server to remove the block either way, call the completion handler only on
 * success, and finally remove the model from the block download manager's table.
 */
using System;

using System.Threading;
using System.IO;

using Minevan.Core.App;
using Minevan.Rentalin.Client.App;

using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.Helpers;
using Minevan.Rentalin.Common.Actions;

using Minevan.Core.Data;
using Minevan.Rentalin.Client.UI.Controls;
using System.Windows.Forms;

namespace Minevan.Rentalin.Client.Managers
{
    /// <summary>
    /// One instance pairs a single block model with an optional completion handler. The model field
    /// also feeds the status bar text in WriteStatusBarMessage, and it is set to null when Run
    /// reaches its end.
    /// </summary>
    public class SgClBlockDownloadThreadHandler
    {

        #region Delegates

        /// <summary>
        /// Matches ProcessStatusBarUpdateDelegate's signature so status text updates can be
        /// marshalled to the status bar's UI thread through Invoke or BeginInvoke.
        /// </summary>
        private delegate void SgClStatusBarUpdaterDelegate(string aText);

        #endregion //Delegates

        #region Privates

        /// <summary>
        /// Model downloaded by Run. Its ID, BlockCount, CurrentIndex and Description drive the loop
        /// and the log lines, and Run sets its LocalFilePath.
        /// </summary>
        private SgBlockInfoModel mBlockInfoModel;
        /// <summary>
        /// Called with the model once all blocks are written without error. It may be null, in
        /// which case success just skips the call. StartDownload uses the same handler.
        /// </summary>
        private SgClBlockDownloadedHandler mBlockHandler;

        #endregion // Privates

        #region Constructors

        /// <summary>
        /// Only stores its arguments; nothing is downloaded until Run or StartDownload is called.
        /// </summary>
        public SgClBlockDownloadThreadHandler(SgBlockInfoModel aBlockInfoModel, SgClBlockDownloadedHandler aBlockHandler)
        {
            mBlockInfoModel = aBlockInfoModel;
            mBlockHandler = aBlockHandler;
        }

        #endregion // Constructors

        #region Metodos Ejecutables

        /// <summary>
        /// Takes no arguments and returns nothing, so it fits a ThreadStart. Failures inside are
        /// caught and logged rather than thrown to the caller.
        /// </summary>
        public void Run()
        {
            try
            {
                SgClApplication.Application.Log.Write(this, "DownloadThreadHandler", DxLogLevel.Debug);
                SgClApplication.Application.Log.Write(this, "BlockModel ID: " + mBlockInfoModel.ID, DxLogLevel.Debug);
                int blockCount = mBlockInfoModel.BlockCount;
                SgClApplication.Application.Log.Write(this, "BlocksCount: " + blockCount, DxLogLevel.Debug);
                // GetTempPath ends with a directory separator, so appending the current tick count
                // gives a file named by that number directly in the temp folder.
                string path = System.IO.Path.GetTempPath() + DateTime.Now.Ticks;
                mBlockInfoModel.LocalFilePath = path;
                FileStream fileStream = null;

                // Keeps retrying until a file opens. Each failure picks a new tick-based name and
                // records it on the model, so LocalFilePath always names the file actually opened.
                while (true)
                {
                    try
                    {
                        fileStream = File.OpenWrite(path);
                        break;
                    }
                    catch (Exception)
                    {
                        path = System.IO.Path.GetTempPath() + DateTime.Now.Ticks;
                        mBlockInfoModel.LocalFilePath = path;
                        continue;
                    }
                }

                SgClApplication.Application.Log.Write(this, "BlockModel ID: " + mBlockInfoModel.ID + " partes " + blockCount, DxLogLevel.Debug);

                // Set by any of the three failure exits below; it decides whether the file is
                // deleted and whether the handler runs. The loop makes at most blockCount
                // requests.
                bool lInvalidBlock = false;
                for (int i = 0; i < blockCount; i++)
                {
                    SgClApplication.Application.Log.Write(this, "BlockModel ID: " + mBlockInfoModel.ID + " parte " + i, DxLogLevel.Debug);

                    string response = null;
                    try
                    {
                        SgClApplication.Application.Log.Write(this, "BlockModel ID: " + mBlockInfoModel.ID + " (GetNextBlock)+ Downloading block: " + (i + 1), DxLogLevel.Debug);
                        // The model is the only input to the request; i merely counts requests,
                        // while the model's CurrentIndex is advanced below after each written
                        // block.
                        response = SgClApplication.Application.CommunicationManager.GetNextBlock(mBlockInfoModel, false);
                        SgClApplication.Application.Log.Write(this, "BlockModel ID: " + mBlockInfoModel.ID + " (GetNextBlock)+ Downloaded block: " + (i + 1), DxLogLevel.Debug);
                    }
                    catch (NotImplementedException nie)
                    {
                        SgClApplication.Application.Log.Write(this, "BlockModel ID: " + mBlockInfoModel.ID + " Session expired not implemented on server?\n" + nie, DxLogLevel.Error);
                        lInvalidBlock = true;
                        break;
                    }
                    catch (Exception ex)
                    {
                        SgClApplication.Application.Log.Write(this, "BlockModel ID: " + mBlockInfoModel.ID + " Another exception?\n" + ex, DxLogLevel.Error);
                        lInvalidBlock = true;
                        break;
                    }

                    // A literal "<NULL />" reply ends the download as failed before decoding is
                    // attempted.
                    if (response == "<NULL />")
                    {
                        SgClApplication.Application.Log.Write(this, "BlockModel ID: " + mBlockInfoModel.ID + " Received: <NULL />", DxLogLevel.Debug);
                        SgClApplication.Application.Log.Write(this, "BlockInfoModel ID: " + mBlockInfoModel.ID, DxLogLevel.Debug);
                        lInvalidBlock = true;
                        break;
                    }

                    byte[] blockBytes = null;
                    try
                    {
                        // A null response also lands in the catch below, since FromBase64String
                        // throws on null as well as on malformed text. The raw text is logged
                        // there.
                        blockBytes = Convert.FromBase64String(response);
                    }
                    catch (Exception ex)
                    {
                        SgClApplication.Application.Log.Write(this, "BlockModel ID: " + mBlockInfoModel.ID + " Error converting from Base64 string\n" + ex, DxLogLevel.Error);
                        if (response == "<NULL />")
                        {
                            SgClApplication.Application.Log.Write(this, "BlockModel ID: " + mBlockInfoModel.ID + " Received: <NULL />", DxLogLevel.Error);
                        }
                        else
                        {
                            SgClApplication.Application.Log.Write(this, "BlockModel ID: " + mBlockInfoModel.ID + " Received: " + response, DxLogLevel.Error);
                        }
                        lInvalidBlock = true;
                        break;
                    }

                    // Blocks are appended in request order; the stream is never seeked, so file
                    // order equals response order.
                    fileStream.Write(blockBytes, 0, blockBytes.Length);
                    // Progress is (i+1)*100/blockCount with integer division. For example, 3
                    // blocks give 33, 66 and 100 percent after blocks 1, 2 and 3, and the manager
                    // receives the same value next.
                    WriteStatusBarMessage(i, blockCount);


                    (SgClApplication.Application.BlockDownloadManager as SgClBlockDownloadManager).UpdateInfoModelStatus(mBlockInfoModel.ID, (i + 1) * 100 / blockCount);


                    SgClApplication.Application.Log.Write(this, "BlockModel ID: " + mBlockInfoModel.ID + " CurrentIndex: " + mBlockInfoModel.CurrentIndex, DxLogLevel.Debug);
                    // Advanced only after a block is decoded and written, so on a break it has
                    // grown once per block actually stored in the file.
                    mBlockInfoModel.CurrentIndex++;
                    SgClApplication.Application.Log.Write(this, "BlockModel ID: " + mBlockInfoModel.ID + " New CurrentIndex: " + mBlockInfoModel.CurrentIndex, DxLogLevel.Debug);
                    // Short 5 ms pause between block requests; StartDownload has no such pause.
                    System.Threading.Thread.Sleep(5);

                }
                // Reached on both success and break. With a blockCount of 0 the loop is skipped,
                // the file stays empty, the zero-length check only logs, and the download still
                // counts as successful.
                fileStream.Close();
                FileInfo fileInfo = new FileInfo(path);
                if (fileInfo.Length == 0)
                {
                    SgClApplication.Application.Log.Write(this, "BlockModel ID: " + mBlockInfoModel.ID + " File length is 0", DxLogLevel.Error);
                    SgClApplication.Application.Log.Write(this, "BlockModel ID: " + mBlockInfoModel.ID + " File type: " + mBlockInfoModel.DownloadModelType, DxLogLevel.Error);
                }

                //If the stream wasn?t closed succesfully, it means that the block wasn?t downloaded successfully
                if (lInvalidBlock)
                {
                    // A failed download leaves no partial file, but LocalFilePath on the model
                    // still holds this path.
                    File.Delete(path);
                    SgClApplication.Application.Log.Write(this, "BlockModel ID: " + mBlockInfoModel.ID + " Not all the blocks have being downloadeded, just: " + blockCount + "\nReason, " +
                                                        "the connection terminated abruptly,\n" +
                                                        "because the connection was lost, or the download\n" +
                                                        "was cancelled.", DxLogLevel.Debug);
                }
                else
                {
                    SgClApplication.Application.Log.Write(this, "BlockModel ID: " + mBlockInfoModel.ID + " All the blocks downloaded: " + blockCount, DxLogLevel.Debug);
                    SgClApplication.Application.Log.Write(this, "BlockModel ID: " + mBlockInfoModel.ID + " Calling the ServerRemoveBlock" + blockCount, DxLogLevel.Debug);
                    SgClApplication.Application.Log.Write(this, "BlockModel ID: " + mBlockInfoModel.ID + " ServerRemoveBlock finished" + blockCount, DxLogLevel.Debug);
                }
                // Sent for both outcomes, after the local file is closed and possibly deleted.
                SgClApplication.Application.CommunicationManager.ExecuteAction(SgActionName.RemoveServerBlock, mBlockInfoModel, false);
                // An empty string makes ProcessStatusBarUpdateDelegate restore the expiration
                // message in place of the progress text. That method uses synchronous Invoke, so
                // this call waits for the UI thread.
                ProcessStatusBarUpdateDelegate("");

                //Primero llamo al delegado y luego remuevo el bloque

                if (!lInvalidBlock)
                {
                    SgClApplication.Application.Log.Write(this, "BlockModel ID: " + mBlockInfoModel.ID + " Launching finish delegate" + blockCount, DxLogLevel.Debug);
                    // On success the handler gets the model with LocalFilePath pointing at the
                    // complete file. It runs on this download thread, before the model is removed
                    // from the manager's table.
                    if (mBlockHandler != null)
                    {
                        mBlockHandler(mBlockInfoModel);
                    }
                    SgClApplication.Application.Log.Write(this, "BlockModel ID: " + mBlockInfoModel.ID + " After finish delegate" + blockCount, DxLogLevel.Debug);
                    SgClApplication.Application.Log.Write(this, mBlockInfoModel.Description + "BlockModel ID: " + mBlockInfoModel.ID + "  downloaded successfully", DxLogLevel.Debug);
                }
                else
                {
                    SgClApplication.Application.Log.Write(this, mBlockInfoModel.Description + "BlockModel ID: " + mBlockInfoModel.ID + " FinishConnectionAbruptly", DxLogLevel.Debug);
                }

                (SgClApplication.Application.BlockDownloadManager as SgClBlockDownloadManager).RemoveModelFromTable(mBlockInfoModel.ID, mBlockInfoModel.DownloadModelType);

                // Clears the field so the BlockInfoModel property returns null once this run has
                // reached its end.
                mBlockInfoModel = null;

            }
            catch (Exception e)
            {
                // Logs the exception with the model's description and ID rather than rethrowing
                // it.
                SgClApplication.Application.Log.Write(this, mBlockInfoModel.Description + "BlockModel ID: " + mBlockInfoModel.ID + " Error not catched at the thread:\n" + e, DxLogLevel.Error);
            }
        }

        #endregion Metodos Ejecutables

        #region Helper Methods

        /// <summary>
        /// Runs on the download thread and builds the progress text from the model description and
        /// a percentage. For example, block index 1 of 4 gives (1+1)*100/4 = 50.
        /// </summary>
        private void WriteStatusBarMessage(int aIndex, int aCount)
        {
            SgClStatusBar statusBar = SgClApplication.Application.MainForm.StatusBar;
            int progress = (aIndex + 1) * 100 / aCount;
            string text = String.Format("{0}: Descargando {1}%",
                                        mBlockInfoModel.Description,
                                        progress);
            // BeginInvoke queues the update without waiting, so the download loop is not held up
            // by the UI thread.
            if (statusBar.InvokeRequired)
            {
                statusBar.BeginInvoke(new SgClStatusBarUpdaterDelegate(ProcessStatusBarUpdateDelegate), text);
            }
            else
            {
                ProcessStatusBarUpdateDelegate(text);
            }
        }

        /// <summary>
        /// Calls itself again through synchronous Invoke when it is reached off the UI thread. On
        /// the UI thread it sets the main panel text.
        /// </summary>
        private void ProcessStatusBarUpdateDelegate(string aText)
        {
            if (SgClApplication.Application.MainForm.StatusBar.InvokeRequired)
            {
                SgClApplication.Application.MainForm.StatusBar.Invoke(new SgClStatusBarUpdaterDelegate(ProcessStatusBarUpdateDelegate), aText);
            }
            else
            {
                // Empty text is the reset signal sent at the end of Run; any other text is shown
                // as is.
                if (aText == "")
                {
                    SgClApplication.Application.MainForm.StatusBar.MainPanel.SetText(SgClExpirationHelper.GetExpirationMessage());
                }
                else
                    SgClApplication.Application.MainForm.StatusBar.MainPanel.SetText(aText);
            }
        }

        #endregion // Helper Methods

        #region Public Interface

        /// <summary>
        /// Returns the model passed to the constructor, or null after Run has reached its end.
        /// </summary>
        public SgBlockInfoModel BlockInfoModel
        {
            get { return mBlockInfoModel; }
        }

        /// <summary>
        /// Returns the completion handler passed to the constructor, which may be null.
        /// </summary>
        public SgClBlockDownloadedHandler BlockDownloadedHandler
        {
            get { return mBlockHandler; }
        }




        /// <summary>
        /// Same block loop as Run, but against the given model and destination path and on the
        /// caller's thread. The constructor's model is not touched, though the constructor's
        /// handler is still the one called on success.
        /// </summary>
        public void StartDownload(SgBlockInfoModel aBlockInfoModel, String aPathDest)
        {
            try
            {
                int blockCount = aBlockInfoModel.BlockCount;
                SgClApplication.Application.Log.Write(this, "BlocksCount: " + blockCount, DxLogLevel.Debug);
                string path = aPathDest;
                 
                // File.OpenWrite does not truncate an existing file, so a leftover file at the
                // destination is deleted first. A failed delete is ignored and the open below
                // still proceeds.
                if (File.Exists(path))
                {
                    try
                    {
                        File.Delete(path);
                    }
                    catch
                    {
                    }
                }

                // Recorded before opening, so the model points at the destination even if the open
                // fails.
                aBlockInfoModel.LocalFilePath = path;
                
                FileStream fileStream = null;
                // Unlike Run, there is no retry with a new name. An open failure is rethrown,
                // reaches the outer catch, which logs it, and ends the call.
                while (true)
                {
                    try
                    {
                        fileStream = File.OpenWrite(path);
                        break;
                    }
                    catch
                    {
                        throw;
                    }
                }

                SgClApplication.Application.Log.Write(this, "BlockModel ID: " + aBlockInfoModel.ID + " partes " + blockCount, DxLogLevel.Debug);

                bool lInvalidBlock = false;
                // Failure exits match Run's: a request exception, a "<NULL />" reply or a Base64
                // decode failure each set lInvalidBlock and break.
                for (int i = 0; i < blockCount; i++)
                {
                    SgClApplication.Application.Log.Write(this, "BlockModel ID: " + aBlockInfoModel.ID + " parte " + i, DxLogLevel.Debug);

                    string response = null;
                    try
                    {
                        SgClApplication.Application.Log.Write(this, "BlockModel ID: " + aBlockInfoModel.ID + " (GetNextBlock)+ Downloading block: " + (i + 1), DxLogLevel.Debug);
                        response = SgClApplication.Application.CommunicationManager.GetNextBlock(aBlockInfoModel, false);
                        SgClApplication.Application.Log.Write(this, "BlockModel ID: " + aBlockInfoModel.ID + " (GetNextBlock)+ Downloaded block: " + (i + 1), DxLogLevel.Debug);
                    }
                    catch (NotImplementedException nie)
                    {
                        SgClApplication.Application.Log.Write(this, "BlockModel ID: " + aBlockInfoModel.ID + " Session expired not implemented on server?\n" + nie, DxLogLevel.Error);
                        lInvalidBlock = true;
                        break;
                    }
                    catch (Exception ex)
                    {
                        SgClApplication.Application.Log.Write(this, "BlockModel ID: " + aBlockInfoModel.ID + " Another exception?\n" + ex, DxLogLevel.Error);
                        lInvalidBlock = true;
                        break;
                    }

                    if (response == "<NULL />")
                    {
                        SgClApplication.Application.Log.Write(this, "BlockModel ID: " + aBlockInfoModel.ID + " Received: <NULL />", DxLogLevel.Debug);
                        SgClApplication.Application.Log.Write(this, "BlockInfoModel ID: " + aBlockInfoModel.ID, DxLogLevel.Debug);
                        lInvalidBlock = true;
                        break;
                    }

                    byte[] blockBytes = null;
                    try
                    {
                        blockBytes = Convert.FromBase64String(response);
                    }
                    catch (Exception ex)
                    {
                        SgClApplication.Application.Log.Write(this, "BlockModel ID: " + aBlockInfoModel.ID + " Error converting from Base64 string\n" + ex, DxLogLevel.Error);
                        if (response == "<NULL />")
                        {
                            SgClApplication.Application.Log.Write(this, "BlockModel ID: " + aBlockInfoModel.ID + " Received: <NULL />", DxLogLevel.Error);
                        }
                        else
                        {
                            SgClApplication.Application.Log.Write(this, "BlockModel ID: " + aBlockInfoModel.ID + " Received: " + response, DxLogLevel.Error);
                        }
                        lInvalidBlock = true;
                        break;
                    }

                    // Bytes are appended and the manager's percentage is updated, but this method
                    // writes no status bar text.
                    fileStream.Write(blockBytes, 0, blockBytes.Length);

                    (SgClApplication.Application.BlockDownloadManager as SgClBlockDownloadManager).UpdateInfoModelStatus(aBlockInfoModel.ID, (i + 1) * 100 / blockCount);


                    SgClApplication.Application.Log.Write(this, "BlockModel ID: " + aBlockInfoModel.ID + " CurrentIndex: " + aBlockInfoModel.CurrentIndex, DxLogLevel.Debug);
                    // Advanced once per stored block, so after a break it reflects how many blocks
                    // reached the file.
                    aBlockInfoModel.CurrentIndex++;
                    SgClApplication.Application.Log.Write(this, "BlockModel ID: " + aBlockInfoModel.ID + " New CurrentIndex: " + aBlockInfoModel.CurrentIndex, DxLogLevel.Debug);
                

                }
                fileStream.Close();
                FileInfo fileInfo = new FileInfo(path);
                // Only logged; an empty file does not by itself mark the download as failed.
                if (fileInfo.Length == 0)
                {
                    SgClApplication.Application.Log.Write(this, "BlockModel ID: " + aBlockInfoModel.ID + " File length is 0", DxLogLevel.Error);
                    SgClApplication.Application.Log.Write(this, "BlockModel ID: " + aBlockInfoModel.ID + " File type: " + aBlockInfoModel.DownloadModelType, DxLogLevel.Error);
                }

                //If the stream wasn?t closed succesfully, it means that the block wasn?t downloaded successfully
                if (lInvalidBlock)
                {
                    // Removes the partial destination file; LocalFilePath still names it.
                    File.Delete(path);
                    SgClApplication.Application.Log.Write(this, "BlockModel ID: " + aBlockInfoModel.ID + " Not all the blocks have being downloadeded, just: " + blockCount + "\nReason, " +
                                                        "the connection terminated abruptly,\n" +
                                                        "because the connection was lost, or the download\n" +
                                                        "was cancelled.", DxLogLevel.Debug);
                }
                else
                {
                    SgClApplication.Application.Log.Write(this, "BlockModel ID: " + aBlockInfoModel.ID + " All the blocks downloaded: " + blockCount, DxLogLevel.Debug);
                    SgClApplication.Application.Log.Write(this, "BlockModel ID: " + aBlockInfoModel.ID + " Calling the ServerRemoveBlock" + blockCount, DxLogLevel.Debug);
                    SgClApplication.Application.Log.Write(this, "BlockModel ID: " + aBlockInfoModel.ID + " ServerRemoveBlock finished" + blockCount, DxLogLevel.Debug);
                }
                // The server-side remove request is sent whether or not the download succeeded.
                SgClApplication.Application.CommunicationManager.ExecuteAction(SgActionName.RemoveServerBlock, aBlockInfoModel, false);


                //Primero llamo al delegado y luego remuevo el bloque

                if (!lInvalidBlock)
                {
                    SgClApplication.Application.Log.Write(this, "BlockModel ID: " + aBlockInfoModel.ID + " Launching finish delegate" + blockCount, DxLogLevel.Debug);
                    // The handler receives the passed-in model, not the constructor's, with
                    // LocalFilePath set to aPathDest.
                    if (mBlockHandler != null)
                    {
                        mBlockHandler(aBlockInfoModel);
                    }
                    SgClApplication.Application.Log.Write(this, "BlockModel ID: " + aBlockInfoModel.ID + " After finish delegate" + blockCount, DxLogLevel.Debug);
                    SgClApplication.Application.Log.Write(this, aBlockInfoModel.Description + "BlockModel ID: " + aBlockInfoModel.ID + "  downloaded successfully", DxLogLevel.Debug);
                }
                else
                {
                    SgClApplication.Application.Log.Write(this, aBlockInfoModel.Description + "BlockModel ID: " + aBlockInfoModel.ID + " FinishConnectionAbruptly", DxLogLevel.Debug);
                }

                (SgClApplication.Application.BlockDownloadManager as SgClBlockDownloadManager).RemoveModelFromTable(aBlockInfoModel.ID, aBlockInfoModel.DownloadModelType);

                // Only clears the local parameter; the caller's reference and the mBlockInfoModel
                // field are unaffected.
                aBlockInfoModel = null;

            }
            catch (Exception e)
            {
                // Logs the failure with the model's description and ID; the exception is not
                // rethrown to the caller.
                SgClApplication.Application.Log.Write(this, aBlockInfoModel.Description + "BlockModel ID: " + aBlockInfoModel.ID + " Error not catched at the thread:\n" + e, DxLogLevel.Error);
            }
 
            




        }
        #endregion
    }
}
