using System;
using System.ComponentModel;
using System.Data;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
using cz.ctgroup.db;

namespace velroNix
{
    [WebServiceBinding(Namespace = "http://schema.example/FileStore", Name = "FileStoreServiceSoap")]
    [System.Diagnostics.DebuggerStepThrough]
    [DesignerCategory("code")]
    [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.0.30319.1")]
    public class FileStoreService : BaseService
    {
        #region Properties

        protected bool mLogging
        {
            get { return System.Configuration.ConfigurationSettings.AppSettings["Logging"] == "1"; }
        }

        protected string mLogFilePath
        {
            get { return System.Configuration.ConfigurationSettings.AppSettings["LogFilePath"]; }
        }

        protected Logger Log
        {
            get
            {
                if (mLog == null) mLog = new Logger(mLogFilePath, mLogging);
                return mLog;
            }
        }

        #endregion

        private Logger mLog;

        #region SaveFile

        [WebMethod]
        [SoapDocumentMethod("http://schema.example/FileStore/SaveFile", RequestNamespace = "http://schema.example/FileStore", ResponseNamespace = "http://schema.example/FileStore", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: XmlElement("Status")]
        public Status SaveFile(File File, out int FileId)
        {
            Log.Write(">> SaveFile(File File, out int FileId) / File{" + File.FileHeader.Filename + " / " + File.FileHeader.ContentType + " / " + File.FileHeader.ContentLength + "}");

            FileId = 0;

            try
            {
                DB.BeginTransaction();

                // kontrola délky contentu
                if (File.Content.Length == 0)
                {
                    throw new Exception("Předávaný soubor má nulovou délku");
                }

                long idAttachment = GetIdSequence(DB, "RM_ATTACHMENT_SEQ");

                // insert do rm_attachment
                ParameterCollection pc = new ParameterCollection(DB);
               string sql = "insert into rm_attachment(idattachment,code, name, originalfilename, serverfilename, contenttype, contentlength, validfrom, validto, createdby, createdat, content) values (@IDATTACHMENT, @CODE, @NAME, @ORIGINALFILENAME, @SERVERFILENAME, @CONTENTTYPE, @CONTENTLENGTH, sysdate, TO_DATE('1.1.2999', 'DD.MM.YYYY'), @CREATEDBY, sysdate, @CONTENT)";
                string Code = "FileStoreService";

                pc.AddLong("IDATTACHMENT", idAttachment);
                pc.AddString("CODE", Code);
                pc.AddString("NAME", File.FileHeader.Filename.Substring(File.FileHeader.Filename.LastIndexOf("\\") + 1));
                pc.AddString("ORIGINALFILENAME", File.FileHeader.Filename);
                pc.AddString("SERVERFILENAME", idAttachment.ToString());
                pc.AddString("CONTENTTYPE", File.FileHeader.ContentType);
                pc.AddInt("CONTENTLENGTH", File.FileHeader.ContentLength);
                pc.AddString("CREATEDBY", "VELRONIX");
                pc.Add("CONTENT", File.Content);

                int iResult = DB.ExecuteNonQuery(sql, pc);

                if (iResult <= 0)
                {
                    throw new Exception("Návratová hodnota je " + iResult);
                }

                FileId = (int)idAttachment;

                DB.CommitTransaction();
                Log.Write(" < SaveFile OK " + FileId);

                return GetStatus(StatusCode.OK);
            }
            catch (Exception ex)
            {
                try
                { DB.RollbackTransaction(); }
                catch { }

                Log.Write(" < SaveFile FATAL ERROR:\n" + ex.ToString());
                return GetStatus(StatusCode.FATAL, ex.Message);
            }
        }

        #endregion

        #region GetFile

        [WebMethod]
        [SoapDocumentMethod("http://schema.example/FileStore/GetFile", RequestNamespace = "http://schema.example/FileStore", ResponseNamespace = "http://schema.example/FileStore", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: XmlElement("Status")]
        public Status GetFile(int FileId, out File File)
        {
            Log.Write(">> GetFile(int FileId, out File File) / FileId{" + FileId.ToString() + "}");

            File = null;

            try
            {
                ParameterCollection pc = new ParameterCollection(DB);

                string strSQL = "select * from rm_attachment where idattachment = @FILEID and validto > sysdate";
                pc.AddInt("FILEID", FileId);

                DataTable dataTable = DB.GetDataTable(strSQL, pc);

                if (dataTable.Rows.Count == 1)
                {
                    DataRow dataRow = dataTable.Rows[0];

                    File = new File();

                    ParameterCollection pc2 = new ParameterCollection(DB);
                    pc2.AddInt("FILEID", FileId);
                    File.Content = (byte[])DB.GetObject("select content from rm_attachment where idattachment = @FILEID", pc2);

                    FileHeader iFileHeader = new FileHeader();

                    iFileHeader.ContentLength = Convert.ToInt32(dataRow["contentlength"]);
                    iFileHeader.ContentType = dataRow["contenttype"].ToString();
                    iFileHeader.Filename = dataRow["name"].ToString();
                    File.FileHeader = iFileHeader;

                    Log.Write(" < GetFile OK");
                    return GetStatus(StatusCode.OK);
                }

                Log.Write(" < GetFile ERROR: Soubor nenalezen");
                return GetStatus(StatusCode.ERROR, "Soubor nenalezen");
            }
            catch (Exception ex)
            {
                try
                { DB.RollbackTransaction(); }
                catch { }

                Log.Write(" < GetFile FATAL ERROR:\n" + ex.ToString());
                return GetStatus(StatusCode.FATAL, ex.Message);
            }
        }

        #endregion

        #region GetFileHeader

        [WebMethod]
        [SoapDocumentMethod("http://schema.example/FileStore/GetFileHeader", RequestNamespace = "http://schema.example/FileStore", ResponseNamespace = "http://schema.example/FileStore", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: XmlElement("Status")]
        public Status GetFileHeader(int FileId, out FileHeader FileHeader)
        {
            Log.Write(">> GetFileHeader(int FileId, out FileHeader FileHeader) / FileId{" + FileId.ToString() + "}");

            FileHeader = null;

            try
            {
                ParameterCollection pc = new ParameterCollection(DB);

                string strSQL = "select * from rm_attachment where idattachment = @FILEID and validto > sysdate";
                pc.AddInt("FILEID", FileId);

                DataTable dataTable = DB.GetDataTable(strSQL, pc);

                if (dataTable.Rows.Count == 1)
                {
                    DataRow dataRow = dataTable.Rows[0];

                    FileHeader = new FileHeader();

                    FileHeader.ContentLength = Convert.ToInt32(dataRow["contentlength"]);
                    FileHeader.ContentType = dataRow["contenttype"].ToString();
                    FileHeader.Filename = dataRow["originalfilename"].ToString();

                    Log.Write(" < GetFileHeader OK");
                    return GetStatus(StatusCode.OK);
                }

                Log.Write(" < GetFileHeader ERROR: Soubor nenalezen");
                return GetStatus(StatusCode.ERROR, "Soubor nenalezen");
            }
            catch (Exception ex)
            {
                try
                { DB.RollbackTransaction(); }
                catch { }

                Log.Write(" < GetFileHeader FATAL ERROR:\n" + ex.ToString());
                return GetStatus(StatusCode.FATAL, ex.Message);
            }
        }

        #endregion

        #region GetFileContent

        [WebMethod]
        [SoapDocumentMethod("http://schema.example/FileStore/GetFileContent", RequestNamespace = "http://schema.example/FileStore", ResponseNamespace = "http://schema.example/FileStore", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: XmlElement("Status")]
        public Status GetFileContent(int FileId, out byte[] Content)
        {
            Log.Write(">> GetFileContent(int FileId, out byte[] Content) / FileId{" + FileId.ToString() + "}");

            Content = null;

            try
            {
                ParameterCollection pc = new ParameterCollection(DB);

                pc.AddInt("FILEID", FileId);
                Content = (byte[])DB.GetObject("select content from rm_attachment where idattachment = @FILEID and validto > sysdate", pc);

                Log.Write(" < GetFileContent OK");
                return GetStatus(StatusCode.OK);
            }
            catch (Exception ex)
            {
                try
                { DB.RollbackTransaction(); }
                catch { }

                Log.Write(" < GetFileContent FATAL ERROR:\n" + ex.ToString());
                return GetStatus(StatusCode.FATAL, ex.Message);
            }
        }

        #endregion

        #region DeleteFile

        [WebMethod]
        [SoapDocumentMethod("http://schema.example/FileStore/DeleteFile", RequestNamespace = "http://schema.example/FileStore", ResponseNamespace = "http://schema.example/FileStore", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: XmlElement("Status")]
        public Status DeleteFile(int FileId)
        {
            Log.Write(">> DeleteFile(int FileId) / FileId{" + FileId.ToString() + "}");

            try
            {
                string strSQL = "update rm_attachment set validto = @VALIDTO where idattachment = @IDATTACHMENT and iddocument is null";

                ParameterCollection pc = new ParameterCollection(DB);

                pc.AddDatetime("VALIDTO", DB.GetDatabaseTime().AddSeconds(-1));
                pc.AddInt("IDATTACHMENT", FileId);

                int iResult = DB.ExecuteNonQuery(strSQL, pc);

                if (iResult == 1)
                {
                    Log.Write(" < DeleteFile OK");
                    return GetStatus(StatusCode.OK, "Pouze vrací OK");
                }

                Log.Write(" < DeleteFile ERROR: Záznam nebyl nalezen");
                return GetStatus(StatusCode.ERROR, "Záznam nebyl nalezen");
            }
            catch (Exception ex)
            {
                Log.Write(" < DeleteFile FATAL ERROR:\n" + ex.ToString());
                return GetStatus(StatusCode.FATAL, ex.Message);
            }
        }

        #endregion

        [Serializable]
        [DesignerCategory("code")]
        [XmlType(Namespace = "http://schema.example/FileStore")]
        [System.Diagnostics.DebuggerStepThrough]
        [System.CodeDom.Compiler.GeneratedCode("System.Xml", "4.0.30319.1")]
        public class FileHeader
        {
            public string Filename { get; set; }
            public string ContentType { get; set; }
            public int ContentLength { get; set; }
        }

        [Serializable]
        [DesignerCategory("code")]
        [XmlType(Namespace = "http://schema.example/FileStore")]
        [System.Diagnostics.DebuggerStepThrough]
        [System.CodeDom.Compiler.GeneratedCode("System.Xml", "4.0.30319.1")]
        public class File
        {
            public FileHeader FileHeader { get; set; }
            [XmlElement(DataType = "base64Binary")]
            public byte[] Content { get; set; }
        }
    }
}
