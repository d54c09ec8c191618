/*
 * Collects the device's storage roots into a dictionary: the primary external storage first, then
 * each directory in the colon-separated SECONDARY_STORAGE variable that differs from it. Only
 * existing directories are kept, and the counter that names them rises only for kept ones. For
 * example, if the first listed path is skipped, the next kept card is still externalSdCard, with
 * no gap. Any exception is logged and the entries gathered so far are returned, so callers always
 * get a dictionary, possibly empty.
 */
using System;
using System.Collections.Generic;

namespace me.lanrovia.tether.SDCardStorage
{
    public class SDCardStorages
    {
        // "sdCard" = the primary external storage, "externalSdCard", "externalSdCard2", ... = removable cards.
        public Dictionary<string, Java.IO.File> getAllStorageLocations()
        {
            Dictionary<string, Java.IO.File> map = new Dictionary<string, Java.IO.File>();
            try
            {
                Java.IO.File sdCard = Android.OS.Environment.ExternalStorageDirectory;
                if (sdCard != null)
                {
                    map.Add("sdCard", sdCard);
                }

                // removable cards, as the platform lists them
                string strSecondary = System.Environment.GetEnvironmentVariable("SECONDARY_STORAGE") ?? "";
                int iCard = 0;
                // An unset variable becomes an empty string and gives no entries.
                // RemoveEmptyEntries drops the empty pieces left by doubled or trailing colons.
                foreach (string strPath in strSecondary.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    Java.IO.File card = new Java.IO.File(strPath);
                    if (card.IsDirectory && (sdCard == null || card.AbsolutePath != sdCard.AbsolutePath))
                    {
                        iCard++;
                        map.Add(iCard == 1 ? "externalSdCard" : "externalSdCard" + iCard, card);
                    }
                }
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                DataLogic.InsertError("SDCardStorages", "getAllStorageLocations", ex.Message + "---" + ex.InnerException);
            }
            return map;
        }
    }
}
