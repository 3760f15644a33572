using System;
using cz.ctgroup.db;
using System.ComponentModel;
using System.Web.Configuration;
using System.Web.Services;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace velroNix
{
    public class BaseService : WebService
    {
        private DBLib mDB;

        public DBLib DB
        {
            get
            {
                if (mDB == null)
                {
                    string strConnectionString = System.Configuration.ConfigurationManager.ConnectionStrings["ESSRCB"].ConnectionString;
                    mDB = DBLib.CreateDBLib("Oracle", "", strConnectionString);
                }

                return mDB;
            }
        }

        #region Status

        public Status GetStatus(StatusCode eStatusCode)
        {
            return GetStatus(eStatusCode, "");
        }

        public Status GetStatus(StatusCode eStatusCode, string sMessage)
        {
            return GetStatus(eStatusCode, sMessage, new Message[] { });
        }

        public Status GetStatus(StatusCode eStatusCode, string sMessage, Message[] oMessage)
        {
            Status oStatus = new Status();

            if (!String.IsNullOrEmpty(sMessage))
            {
                List<Message> lMessage = new List<Message>(oMessage);
                Message oMess = new Message();

                switch (eStatusCode)
                {
                    case StatusCode.OK: oMess.Severity = MessageSeverity.Info; break;
                    case StatusCode.WARNING: oMess.Severity = MessageSeverity.Warning; break;
                    case StatusCode.ERROR: oMess.Severity = MessageSeverity.Error; break;
                    case StatusCode.FATAL: oMess.Severity = MessageSeverity.Fatal; break;
                }

                oMess.Value = sMessage;
                oMess.Code = eStatusCode.ToString();
                lMessage.Add(oMess);

                oMessage = lMessage.ToArray();
            }

            oStatus.Message = oMessage;
            oStatus.Code = eStatusCode;

            return oStatus;
        }

        #endregion

        public int GetIdSequence(DBLib DB, string sequence)
        {
            ParameterCollection pc = new ParameterCollection(DB);
            string cmdText = "select " + sequence + ".nextval from dual";

            return (int)DB.GetLongResult(cmdText, pc);
        }

        public string GetSqlMaxCount(string sql, int MaxCount)
        {
            if (MaxCount > 0)
            {
                return "select * from (" + sql + ") where rownum <= " + MaxCount;
            }

            return sql;
        }

        public DateTime ToDateTime(object date)
        {
            try
            {
                return Convert.ToDateTime(date);
            }
            catch
            {
                return DateTime.MinValue;
            }
        }

        public int ToInt(object obj, int def) {
            try
            {
                return Convert.ToInt32(obj);
            }
            catch
            {
                return def;
            }
        }

        public string ToSqlCondition(object obj, string name, ref ParameterCollection pc)
        {
            if (obj == null) return "";
            if (obj is string[])
            {
                string[] arr = (string[])obj;

                if (arr.Length == 0) return "";

                for (int i = 0; i < arr.Length; i++)
                {
                    pc.AddString(name + i, arr[i]);
                }

                if (arr.Length == 1) return " = @" + name + "0";

                string ss = " in (";
                for (int i = 0; i < arr.Length; i++)
                {
                    if (i > 0) ss += ",";
                    ss += "@" + name + i;
                }
                ss += ")";

                return ss;
            }

            throw new Exception("Typ " + obj.GetType().Name + " není doposud podporován");
        }

        protected string ConcatenateIDs(int[] ids)
        {
            string concatenatedIDs = string.Empty;

            for (int i = 0; i < ids.Length; i++)
            {
                if (i > 0) concatenatedIDs += ",";
                concatenatedIDs +=  ids[i].ToString();
            }

            return concatenatedIDs;
        }

        protected string ConcatenateStrings(string[] strings)
        {
            string concatenatedStrings = string.Empty;

            for (int i = 0; i < strings.Length; i++)
            {
                if (i > 0) concatenatedStrings += ",";
                concatenatedStrings += "'" + strings[i].Replace("'", "''") + "'";
            }

            return concatenatedStrings;
        }

        [Serializable]
        [XmlType(Namespace = "http://schema.example/FileStore")]
        [System.CodeDom.Compiler.GeneratedCode("System.Xml", "4.0.30319.1")]
        public enum StatusCode
        {
            OK,
            WARNING,
            ERROR,
            FATAL
        }

        [Serializable]
        [DesignerCategory("code")]
        [XmlType(Namespace = "http://schema.example/FileStore")]
        [System.Diagnostics.DebuggerStepThrough]
        [System.CodeDom.Compiler.GeneratedCode("System.Xml", "4.0.30319.1")]
        public class Status
        {
            [XmlElement("Message")]
            public Message[] Message { get; set; }

            [XmlAttribute]
            public StatusCode Code { get; set; }
        }

        public class SearchMask
        {
            public string Code { get; set; }
            public string Value { get; set; }
        }
    }
}
