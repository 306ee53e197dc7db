/*
 * Copies one file, overwriting any existing destination, and returns a semicolon-separated trace
 * of the steps reached instead of throwing.
 */
using System;
using System.IO;
using EasyRunDal;
using HelperCommon;

namespace DorvoFen
{
    public class UploadFileManager
    {
        public string CopyFileApps(string sourcePath, string destinPath)
        {
            // Example: a missing source gives "1:a,b;4:return;", while a successful copy gives
            // "1:a,b;2:File.Exists sourcePath=a;3:File.Copy;4:return;".
            string msgData = "1:" + sourcePath + "," + destinPath + ";";
            if (File.Exists(sourcePath))
            {
                msgData = msgData + "2:File.Exists sourcePath=" + sourcePath + ";";
                try
                {
                    File.Copy(sourcePath, destinPath, true);
                    msgData = msgData + "3:File.Copy;";
                }
                catch (Exception ex)
                {
                    msgData = msgData + "3: catch File.Copy Error=" + ex.Message + ";";
                }

            }

            msgData = msgData + "4:return;";
            return msgData;
        }
    }
}
