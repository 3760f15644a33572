/*
 * Exposes a SOAP lookup of partner records as subjects. All three web methods funnel into
 * DoSearchSubject, which turns an array of code/value search masks into a parameterised query over
 * rm_partner and its joined tables, then maps each row into a Subject with a fixed list of
 * attributes. GetSubject and GetLocalSubject wrap a single mask with a limit of one row, then
 * interpret how many subjects came back. Search failures come back as a FATAL status with an empty
 * subject array rather than as exceptions.
 */
using System;
using System.Data;
using System.Web.Services;
using System.Collections.Generic;
using cz.ctgroup.db;


namespace velroNix
{
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [WebService(Namespace="http://tempuri.org/")]
    [System.ComponentModel.ToolboxItem(false)]
    
    public class SubjectDirectoryService : BaseService
    {
        /// <summary>
        /// Masks and MaxCount are passed straight through. A MaxCount of zero or less means no row
        /// limit, because GetSqlMaxCount only wraps the query when MaxCount is positive.
        /// </summary>
        [WebMethod]
        public Status SearchSubject(SearchMask[] Mask, int MaxCount, out Subject[] Subject) 
        {
            return DoSearchSubject(Mask, MaxCount, out Subject);
        }

        [WebMethod]
        public Status GetSubject(SubjectIdentifier Identifier, out Subject Subject)
        {
            // Subject starts as an empty instance, so callers get a non-null object even on the
            // error paths below.
            Subject = new Subject();

            if (string.IsNullOrEmpty(Identifier.Value))
            {
                return GetStatus(StatusCode.ERROR, "Není zadán LocalCode");
            }
            else
            {
                // The ID mask matches p.code with LIKE, so a '*' in Identifier.Value acts as a
                // wildcard, and the row limit of one then keeps only the first match.
                SearchMask searchMask = new SearchMask();
                searchMask.Code = "ID";
                searchMask.Value = Identifier.Value;

                Subject[] Subjects;
                Status status = DoSearchSubject(new SearchMask[] { searchMask }, 1, out Subjects);

                // Any result count other than one is reported as this not-found error and the
                // search status is dropped. That includes the empty array left by a failed search.
                if (Subjects.Length == 1)
                {
                    Subject = Subjects[0];
                    return status;
                }
                else
                {
                    return GetStatus(StatusCode.ERROR, "Subjekt nebyl nalezen");
                }
            }
        }

        [WebMethod]
        public Status GetLocalSubject(string LocalCode, out Subject Subject)
        {
            Subject = new Subject();

            if (string.IsNullOrEmpty(LocalCode))
            {
                return GetStatus(StatusCode.ERROR, "Není zadán LocalCode");
            }
            else
            {
                SearchMask searchMask = new SearchMask();
                // LocalCode is compared exactly against the partner's numeric key rendered as
                // text, e.g. "1234" matches idpartner 1234.
                searchMask.Code = "LocalCode";
                searchMask.Value = LocalCode;

                Subject[] subjects;
                Status status = DoSearchSubject(new SearchMask[] { searchMask }, 1, out subjects);

                // A non-OK status from the search is returned unchanged at the end. Only an OK
                // search is examined for its row count.
                if (status.Code == StatusCode.OK)
                {
                    if (subjects.Length == 1)
                    {
                        Subject = subjects[0];
                        return status;
                    }
                    else
                    {
                        // No match yields WARNING rather than ERROR, separating an absent subject
                        // from an ambiguous result.
                        if (subjects.Length == 0)
                        {
                            return GetStatus(StatusCode.WARNING, "Subject nebyl nalezen");
                        }
                        else
                        {
                            return GetStatus(StatusCode.ERROR, "Bylo nalezeno více subjektů");
                        }
                    }
                }

                return status;
            }
        }
                
        /// <summary>
        /// Builds the SQL from the masks in the order given, applies the row limit, runs the query
        /// and maps the rows. Subject is set to an empty array first, so callers can read its
        /// Length even after a failure. Any exception, including an unsupported mask code, ends in
        /// a FATAL status carrying the exception message.
        /// </summary>
        private Status DoSearchSubject(SearchMask[] Mask, int MaxCount, out Subject[] Subject)
        {
            Subject = new Subject[0];

            try
            {
                // Parameter names come from the mask codes as supplied by the caller.
                ParameterCollection pc = new ParameterCollection(DB);

                // základní sql, podmínky se doplní dle zadání
                string sql =
                    "select p.*,px.bornplace,px.courttype || decode (px.courttype, null, '',  ' soudem v ' || px.courtplace) RegistrationCourt,px.courtenclosure,\r\n"
                    + "px.phone,pt.code partnertypecode, pt2.code partnertypecode2,\r\n"
                    + "(select name from rm_country c where c.idcountry = p.idcountry) country,\r\n"
                    + "(select name from rm_legalform lf where lf.idlegalform = p.idlegalform) legalform\r\n"
                    + "from rm_partner p\r\n"
                    + "left join rm_partnerex px on px.idpartner = p.idpartner\r\n"
                    + "left join rm_partnertype pt on pt.idpartnertype = p.idpartnertype\r\n"
                    + "left join rm_partnertype pt2 on pt2.idpartnertype = p.idpartnertype2 where 1 = 1";

                // zpracování dotazu(masky.
                foreach (SearchMask mask in Mask)
                {
                    // Values are upper-cased and '*' becomes the SQL '%' wildcard, e.g. "nov*"
                    // becomes "NOV%", matching the upper() applied to the compared columns below.
                    string value = mask.Value.ToUpper().Replace("*", "%");

                    // The code is matched case-insensitively, but the parameter keeps mask.Code as
                    // given. For example, code "name" produces @name, which is used twice in the
                    // NAME condition.
                    switch (mask.Code.ToUpper())
                    {
                        // Unlike the other LIKE cases, p.code is compared without upper().
                        case "ID": sql += " and p.code LIKE @" + mask.Code; pc.AddString(mask.Code, value); break;
                        case "NAME": sql += " and (upper(p.name) LIKE @" + mask.Code + " or upper(p.surname) LIKE @" + mask.Code + ")"; pc.AddString(mask.Code, value); break;
                        case "RC": sql += " and upper(p.identificationnumber) LIKE @" + mask.Code; pc.AddString(mask.Code, value); break;
                        case "IC": sql += " and upper(p.identnumber) LIKE @" + mask.Code; pc.AddString(mask.Code, value); break;
                        // BIRTHDATE passes the raw mask.Value rather than the upper-cased,
                        // wildcard-replaced value, and matches by equality.
                        case "BIRTHDATE": sql += " and p.born = @" + mask.Code; pc.AddDatetime(mask.Code, mask.Value); break;
                        // zde jsou dohledáni z našeho LOCAL CODE. V operativním provozu je asi lepší dohledávat přes IDENTIFICATION NUMBER, ale zákazník je toho názoru, že svůj soubor s subjekty
                        // bude zadávat pod ID objektu(těch vazebních). Proto je nutné jej mít v IdentificationNumber jako nějakou pseudo da to odpovídá jednomu objektu(např bráno ze zápůjčky konkrétní negativní zpracování.
                        case "LOCALCODE": sql += " and TO_CHAR(p.idpartner) = @" + mask.Code; pc.AddString(mask.Code, value); break;
                        // An unknown code throws here, and the catch below turns it into a FATAL
                        // status.
                        default: throw new Exception(string.Format("Atribut {0} není podporován", mask.Code));
                    }
                }

                // With MaxCount 20 the whole query becomes select * from (...) where rownum <= 20.
                sql = GetSqlMaxCount(sql, MaxCount);

                DataTable dt = DB.GetDataTable(sql, pc);

                List<Subject> lSubject = new List<Subject>();

                foreach (DataRow dr in dt.Rows)
                {
                    // idpartner serves as the Id for most attributes added below.
                    int idpartner = Convert.ToInt32(dr["idpartner"]);

                    Subject iSubject = new Subject();
                    // Id is parsed from the partner code. A code that is not an integer leaves Id
                    // at 0 instead of failing the row.
                    try { iSubject.Id = Convert.ToInt32(dr["code"]); }
                    catch (Exception) { }
                    string name = dr["name"].ToString();
                    // Name falls back to surname when the name column is empty or null, since a
                    // DBNull converts to an empty string.
                    if (string.IsNullOrEmpty(name)) name = dr["surname"].ToString();
                    iSubject.Name = name;
                    iSubject.SubjectType = dr["partnertypecode"].ToString();
                    // Partner type SD is replaced by the secondary partner type code taken from
                    // the pt2 join.
                    if (iSubject.SubjectType == "SD") iSubject.SubjectType = dr["partnertypecode2"].ToString();

                    // LocalCode always holds exactly one entry, the partner key as text, which is
                    // what the LOCALCODE mask searches for.
                    iSubject.LocalCode = new string[] { dr["idpartner"].ToString() };

                    // Successor and validity values are the same for every subject: no successor,
                    // valid from 2000-01-01 to 2999-01-01.
                    iSubject.SuccessorId = 0;
                    iSubject.SuccessorIdSpecified = false;
                    iSubject.ValidFrom = new DateTime(2000, 1, 1);
                    iSubject.ValidToSpecified = true;
                    iSubject.ValidTo = new DateTime(2999, 1, 1);
                    iSubject.ValidToSpecified = true;

                    List<SubjectAttribute> lSubjectAttributes = new List<SubjectAttribute>();

                    // An exception in this block stops adding the remaining birth attributes
                    // without failing the whole row.
                    try
                    {
                        // ToDateTime yields DateTime.MinValue when born is null or unconvertible,
                        // which becomes an empty BirthDate. A birth date of 5 March 1980 becomes
                        // "05.03.1980".
                        DateTime dtBorn = ToDateTime(dr["born"]);
                        lSubjectAttributes.Add(GetSubjectAttribute(idpartner, "BirthDate", dtBorn == DateTime.MinValue ? "" : dtBorn.ToString("dd.MM.yyyy")));
                        lSubjectAttributes.Add(GetSubjectAttribute(idpartner, "BirthPlace", dr["bornplace"].ToString()));
                    }
                    catch (Exception) { }

                    // Country and LegalForm attributes carry the country or legal form key as Id
                    // instead of idpartner. The Id is 0 when that key is null or not numeric.
                    int idCountry = ToInt(dr["idcountry"], 0);
                    lSubjectAttributes.Add(GetSubjectAttribute(idCountry, "Country", dr["country"].ToString()));

                    lSubjectAttributes.Add(GetSubjectAttribute(idpartner, "DIC", dr["taxidentnumber"].ToString()));
                    lSubjectAttributes.Add(GetSubjectAttribute(idpartner, "ForeName", dr["firstname1"].ToString()));
                    lSubjectAttributes.Add(GetSubjectAttribute(idpartner, "IC", dr["IDENTNUMBER"].ToString()));
                    // Several codes are always sent with an empty value, so every subject carries
                    // the same attribute codes.
                    lSubjectAttributes.Add(GetSubjectAttribute(idpartner, "INFOKLIENT", string.Empty));
                    lSubjectAttributes.Add(GetSubjectAttribute(idpartner, "SIEBEL", string.Empty));

                    int idlegalForm = ToInt(dr["idLegalForm"], 0);
                    lSubjectAttributes.Add(GetSubjectAttribute(idlegalForm, "LegalForm", dr["LEGALFORM"].ToString()));

                    lSubjectAttributes.Add(GetSubjectAttribute(idpartner, "MIDAS", string.Empty));
                    lSubjectAttributes.Add(GetSubjectAttribute(idpartner, "Name", dr["name"].ToString()));
                    lSubjectAttributes.Add(GetSubjectAttribute(idpartner, "Phone", dr["phone"].ToString()));
                    lSubjectAttributes.Add(GetSubjectAttribute(idpartner, "RC", dr["IdentificationNumber"].ToString()));
                    lSubjectAttributes.Add(GetSubjectAttribute(idpartner, "RegistrationCourt", dr["registrationcourt"].ToString()));
                    lSubjectAttributes.Add(GetSubjectAttribute(idpartner, "RegistrationFileCover", dr["courtenclosure"].ToString()));
                    lSubjectAttributes.Add(GetSubjectAttribute(idpartner, "Sex", dr["sex"].ToString()));
                    // Residence is always this fixed text and is not read from the row.
                    lSubjectAttributes.Add(GetSubjectAttribute(idpartner, "Residence", "Adresa (not implemented)"));
                    lSubjectAttributes.Add(GetSubjectAttribute(idpartner, "Surname", dr["surname"].ToString()));
                    lSubjectAttributes.Add(GetSubjectAttribute(idpartner, "SWIFT", string.Empty));
                    lSubjectAttributes.Add(GetSubjectAttribute(idpartner, "TIGER", string.Empty));

                    lSubjectAttributes.Add(GetSubjectAttribute(idpartner, "TitleAfter", dr["aftertitle"].ToString()));
                    lSubjectAttributes.Add(GetSubjectAttribute(idpartner, "TitleBefore", dr["beforetitle"].ToString()));
                    lSubjectAttributes.Add(GetSubjectAttribute(idpartner, "Tradename", dr["name"].ToString()));
                    lSubjectAttributes.Add(GetSubjectAttribute(idpartner, "TS", string.Empty));

                    iSubject.Attribute = lSubjectAttributes.ToArray();

                    lSubject.Add(iSubject);
                }

                // Assigned only after every row is mapped, so an exception during mapping leaves
                // the caller with the empty array set at the start.
                Subject = lSubject.ToArray();

                return GetStatus(StatusCode.OK);
            }
            catch (Exception ex)
            {
                return GetStatus(StatusCode.FATAL, ex.Message);
            }
        }

              /// <summary>
              /// Each attribute gets the same fixed validity window as the subject, with
              /// ValidToSpecified set so that ValidTo is serialized.
              /// </summary>
              private SubjectAttribute GetSubjectAttribute(int id, string code, string value)
        {
            SubjectAttribute iSubjectAttribut = new SubjectAttribute();
            iSubjectAttribut.Id = id;
            iSubjectAttribut.Code = code;
            iSubjectAttribut.Value = value;
            iSubjectAttribut.ValidFrom = new DateTime(2000, 1, 1);
            iSubjectAttribut.ValidTo = new DateTime(2999, 1, 1);
            iSubjectAttribut.ValidToSpecified = true;

            return iSubjectAttribut;
        }

        
        /// <summary>
        /// Plain data holder returned by the web methods. XmlSerializer reads SuccessorIdSpecified
        /// and ValidToSpecified to decide whether SuccessorId and ValidTo are written.
        /// </summary>
        public class Subject {
            private string[] localCodeField;
            
            private string subjectTypeField;
            
            private string nameField;
            
            private SubjectDirectoryService.SubjectAttribute[] attributeField;
            
            private int idField;
            
            private int successorIdField;
            
            private bool successorIdFieldSpecified;
            
            private System.DateTime validFromField;
            
            private System.DateTime validToField;
            
            private bool validToFieldSpecified;

            
            public string[] LocalCode {
                get {
                    return this.localCodeField;
                }
                set {
                    this.localCodeField = value;
                }
            }

            
            public string SubjectType {
                get {
                    return this.subjectTypeField;
                }
                set {
                    this.subjectTypeField = value;
                }
            }

            
            public string Name {
                get {
                    return this.nameField;
                }
                set {
                    this.nameField = value;
                }
            }

            
            public SubjectDirectoryService.SubjectAttribute[] Attribute {
                get {
                    return this.attributeField;
                }
                set {
                    this.attributeField = value;
                }
            }

            
            public int Id {
                get {
                    return this.idField;
                }
                set {
                    this.idField = value;
                }
            }

            
            public int SuccessorId {
                get {
                    return this.successorIdField;
                }
                set {
                    this.successorIdField = value;
                }
            }

            
            public bool SuccessorIdSpecified {
                get {
                    return this.successorIdFieldSpecified;
                }
                set {
                    this.successorIdFieldSpecified = value;
                }
            }

            
            public System.DateTime ValidFrom {
                get {
                    return this.validFromField;
                }
                set {
                    this.validFromField = value;
                }
            }

            
            public System.DateTime ValidTo {
                get {
                    return this.validToField;
                }
                set {
                    this.validToField = value;
                }
            }

            
            public bool ValidToSpecified {
                get {
                    return this.validToFieldSpecified;
                }
                set {
                    this.validToFieldSpecified = value;
                }
            }
        }

        
        /// <summary>
        /// One code/value pair of a subject. Id is the partner key or, for Country and LegalForm,
        /// the referenced key.
        /// </summary>
        public class SubjectAttribute {
            
            private int idField;
            
            private string codeField;
            
            private System.DateTime validFromField;
            
            private System.DateTime validToField;
            
            private bool validToFieldSpecified;
            
            private string valueField;

            
            public int Id {
                get {
                    return this.idField;
                }
                set {
                    this.idField = value;
                }
            }

            
            public string Code {
                get {
                    return this.codeField;
                }
                set {
                    this.codeField = value;
                }
            }

            
            public System.DateTime ValidFrom {
                get {
                    return this.validFromField;
                }
                set {
                    this.validFromField = value;
                }
            }

            
            public System.DateTime ValidTo {
                get {
                    return this.validToField;
                }
                set {
                    this.validToField = value;
                }
            }

            
            public bool ValidToSpecified {
                get {
                    return this.validToFieldSpecified;
                }
                set {
                    this.validToFieldSpecified = value;
                }
            }

            
            public string Value {
                get {
                    return this.valueField;
                }
                set {
                    this.valueField = value;
                }
            }
        }

        
        /// <summary>
        /// GetSubject reads only Value from this identifier.
        /// </summary>
        public class SubjectIdentifier {
            
            private string sourceField;
            
            private string valueField;

            
            public string Source {
                get {
                    return this.sourceField;
                }
                set {
                    this.sourceField = value;
                }
            }

            
            public string Value {
                get {
                    return this.valueField;
                }
                set {
                    this.valueField = value;
                }
            }
        }
    }
}
