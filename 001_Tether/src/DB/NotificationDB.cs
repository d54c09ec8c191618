/*
 * Manages notification topics in the shared SQLite connection, each stored as a Topics row
 * identified by its Name. InsertTopic calls GetTopicByName first and inserts only when no row is
 * found, so inserting the same name again normally still leaves a single row. Failures are
 * reported to Xamarin.Insights and DataLogic.InsertError, after which the lookups return null and
 * DeleteTopic returns 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;
using me.lanrovia.tether.DB.Tables;
using Tether;
using me.lanrovia.tether.Notifications;

namespace me.lanrovia.tether.DB
{
  public  class NotificationDB
    {
      public NotificationDB()
        {

        }


      public void InsertTopic(string strTopicName)
      {
          try
          {
              Topics Topic;
              Topic = GetTopicByName(strTopicName);
              // Null also comes back when the lookup itself failed, and in that case a new row is
              // still inserted.
              if (Topic == null)
              {
                  Topics LnoTop = new Topics();
             
                  LnoTop.Name = strTopicName;
                  clsStaticFunctions.db.con.Insert(LnoTop);
              }


          }

          catch (Exception ex)
          {
              Xamarin.Insights.Report(ex);
              DataLogic.InsertError("NotificationDB", "InsertTopic",ex.Message + "---" + ex.InnerException);
          }
      }

      public int DeleteTopic(int iTopicID)
      {
          try
          {
              // Delete by primary key returns the number of rows removed, so 0 means no topic had
              // that ID, which is the same value the catch returns on error.
              int i = clsStaticFunctions.db.con.Delete<Topics>(iTopicID);
              return i;

          }

          catch (Exception ex)
          {
              Xamarin.Insights.Report(ex);
              DataLogic.InsertError("NotificationDB", "DeleteTopic",ex.Message + "---" + ex.InnerException);
              return 0;
          }
      }

      public Topics GetTopicByName(string topicname)
      {
          try
          {
              TableQuery<Topics> LnoTopics = clsStaticFunctions.db.con.Table<Topics>().Where(Topics => Topics.Name == topicname);
              // SingleOrDefault yields null for no match and throws when two or more rows share
              // the name; that exception is caught below and also produces null.
              return LnoTopics.SingleOrDefault();
          }

          catch (Exception ex)
          {
              Xamarin.Insights.Report(ex);
              DataLogic.InsertError("NotificationDB", "GetTopicByName",ex.Message + "---" + ex.InnerException);
              return null;
          }
      }

      /// <summary>
      /// Returns all topics in whatever order SQLite yields them; null signals an error, while an
      /// empty list means there are no topics.
      /// </summary>
      public List<Topics> SelectTopics()
      {
          try
          {

              List<Topics> Lnolst = new List<Topics>();
              TableQuery<Topics> LnoTopics = clsStaticFunctions.db.con.Table<Topics>();
              foreach (Topics Topic in LnoTopics)
              {
                  Lnolst.Add(Topic);
              }
              return Lnolst;

          }
          catch (Exception ex)
          {
              Xamarin.Insights.Report(ex);
              DataLogic.InsertError("NotificationDB", "SelectTopics",ex.Message + "---" + ex.InnerException);
              return null;
          }
      }
    }
}
