/*
 * Scans storage roots recursively for audio files whose parent folder is named "music", and turns
 * a list of files into a list view backed by FileListItemAdapter. The type given to the
 * constructor sets what a scan collects: "directory" adds each matching parent folder to
 * clsStaticFunctions.AudioFolders, and "file" adds each matching file to
 * clsStaticFunctions.AudioFiles. CreateFilesList passes each root to Getfiles, which handles
 * entries in listing order and recurses into each subfolder it meets. This class never clears the
 * shared lists, so repeated scans keep adding to them. DisplayFilesList is static and independent
 * of the scan state.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Com.Novoda.Imageloader.Core;
using Java.Net;
using System;
using System.Collections.Generic;
using System.Linq;

namespace me.lanrovia.tether.SDCardStorage
{
    class FilesLoader
    {
        private string _type;
        public FilesLoader(string type)
        {
            _type = type;
        }
        /// <summary>
        /// Folders already collected in directory mode; used with prevFile to avoid adding a folder
        /// more than once.
        /// </summary>
        List<Java.IO.File> _listfile = new List<Java.IO.File>();

        public void CreateFilesList(List<string> Storage_Paths)
        {
            try
            {
                for (int i = 0; i < Storage_Paths.Count; i++)
                {
                    Java.IO.File file = new Java.IO.File(Storage_Paths[i]);
                    Getfiles(file);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Recursive step. A null result from ListFiles, for a path that cannot be read or is not a
        /// folder, simply ends this branch.
        /// </summary>
        public void Getfiles(Java.IO.File dir)
        {
            Java.IO.File[] listFile = dir.ListFiles();

            // Starts null, which is never in _listfile, so the first audio file of a folder is
            // always checked. Once that folder is added, prevFile points at it and the remaining
            // files of the folder are skipped.
            Java.IO.File prevFile = null;

            if (listFile != null && listFile.Length > 0)
            {
                for (int i = 0; i < listFile.Length; i++)
                {
                    // Each entry has its own try block, so an error on one file skips only that
                    // file and the rest of the folder is still scanned.
                    try
                    {
                        if (listFile[i].IsDirectory)
                        {
                            Getfiles(listFile[i]);
                        }
                        else
                        {
                            if (_type.ToLower() == "directory")
                            {
                                if (!_listfile.Contains(prevFile))
                                {
                                    // The type is guessed from the file name alone, and unknown
                                    // names give null or empty and are skipped.
                                    String mimetype = URLConnection.GuessContentTypeFromName(listFile[i].Path.ToString());
                                    if (mimetype != null && mimetype != "")
                                    {
                                        Java.IO.File directory = listFile[i].ParentFile;
                                        // "audio/mpeg" splits to "audio". A file such as
                                        // /sdcard/Music/a.mp3 qualifies because its parent name
                                        // lowercases to "music".
                                        String type = mimetype.Split('/')[0];

                                        if (type.Equals("audio") && directory.Name.ToLower().Equals("music"))
                                        {
                                            clsStaticFunctions.AudioFolders.Add(directory);
                                            _listfile.Add(directory);
                                            prevFile = directory;
                                        }
                                    }
                                }
                            }
                            else if (_type.ToLower() == "file")
                            {
                                String mimetype = URLConnection.GuessContentTypeFromName(listFile[i].Path.ToString());
                                if (mimetype != null && mimetype != "")
                                {
                                    Java.IO.File file = listFile[i];
                                    String type = mimetype.Split('/')[0];

                                    if (type.Equals("audio") && file.ParentFile.Name.ToLower().Equals("music"))
                                    {
                                        clsStaticFunctions.AudioFiles.Add(file);
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    { }
                }
            }
        }

        /// <summary>
        /// Builds the folder-content layout and fills its list with one FileListItem per file, all
        /// sharing the given MimeType. A null or empty list returns the layout with no adapter, and
        /// a failure returns null. Type is passed on to FileListItemAdapter and sets how the rows
        /// behave when tapped.
        /// </summary>
        public static View DisplayFilesList(LayoutInflater inflater, List<Java.IO.File> FilesList, string Type, string MimeType)
        {
            try
            {
                View view = inflater.Inflate(Resource.Layout.FolderContent, null, false);

                ListView listView = (ListView)view.FindViewById(Resource.Id.listView1);

                List<FileListItem> lstFileListItem = new List<FileListItem>();

                if (FilesList != null)
                {
                    if (FilesList.Count > 0)
                    {
                        for (int i = 0; i < FilesList.Count; i++)
                        {
                            FileListItem item = new FileListItem();

                            item.Name = FilesList[i].Name;

                            item.Path = FilesList[i].Path.ToString();
                            item.MimeType = MimeType;

                            lstFileListItem.Add(item);
                        }

                        listView.Adapter = new FileListItemAdapter(inflater.Context, lstFileListItem, Type);
                    }
                }

                return view;
            }
            catch (System.Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("FilesLoader", "DisplayFilesList", ex.Message + "---" + ex.InnerException);
                return null;
            }
        }
    }
}
