/*
 * Exposes a SOAP web service that reads users, teams and roles from the rm_user, rm_usergroup,
 * rm_useringroup and rm_usergrouptype tables through the inherited DB helper. Each web method
 * writes an entry log line, presets its out value to an empty result, and runs a parameterized
 * query inside try. It then maps the returned DataTable rows to User, Group or Role objects with
 * ToUsers, ToGroups or ToRoles. Any exception caught there becomes a FATAL Status carrying the
 * exception message, and an exit log line is written. Groups whose type code is ESS_TEAM are
 * handled as teams (Group, GetUsersInGroup, GetGroupsForUser), while groups of every other type
 * are handled as roles. Membership queries count only rows whose validity window contains SYSDATE.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using cz.ctgroup.db;

namespace velroNix
{

[WebService(Namespace = "http://tempuri.org/")]
[WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
[ToolboxItem(false)]
public class UserDirectoryService : BaseService 
{
    /// <summary>
    /// Plain data carrier returned by the user lookups; in this service its fields are filled only
    /// by ToUsers.
    /// </summary>
    public class User
    {
	    private string nameField;
	    private string emailField;
	    private string employeeCodeField;
	    private int idField;
	
	    
	    public string Name
	    {
	        get
	        {
		        return this.nameField;
	        }
	        set
	        {
		        this.nameField = value;
	        }
	    }
	    
	    public string Email
	    {
	        get
	        {
		        return this.emailField;
	        }
	        set
	        {
		        this.emailField = value;
	        }
	    }
	    
	    
	    public string EmployeeCode
	    {
	        get
	        {
		        return this.employeeCodeField;
	        }
	        set
	        {
		        this.employeeCodeField = value;
	        }
	    }
	    
	    
	    public int Id
	    {
	        get
	        {
		        return this.idField;
	        }
	        set
	        {
		        this.idField = value;
	        }
	    }

        /// <summary>
        /// Log form, e.g. Id 5 and Name "Smith John" gives "User{Id:5|Name:Smith John} "; the
        /// trailing space separates items when Logger.ArrayToString joins them without a separator.
        /// </summary>
        public override string ToString()
        {
            return "User{Id:" + Id.ToString() + "|Name:" + Name + "} ";
        }

    }
	
    /// <summary>
    /// A team entry as built by ToGroups, carrying its group type as a nested object.
    /// </summary>
    public class Group
    {
	    private string nameField;
	    private string descriptionField;
	    private UserDirectoryService.GroupType groupTypeField;
	    private string codeField;
	
	    
	    public string Name
	    {
	        get
	        {
		        return this.nameField;
	        }
	        set
	        {
		        this.nameField = value;
	        }
	    }
	    

	    public string Description
	    {
	        get
	        {
		        return this.descriptionField;
	        }
	        set
	        {
		        this.descriptionField = value;
	        }
	    }
	    

	    public UserDirectoryService.GroupType GroupType
	    {
	        get
	        {
		        return this.groupTypeField;
	        }
	        set
	        {
		        this.groupTypeField = value;
	        }
	    }
	    

	    public string Code
	    {
	        get
	        {
		        return this.codeField;
	        }
	        set
	        {
		        this.codeField = value;
	        }
	    }

        /// <summary>
        /// Calls GroupType.ToString(), so GroupType must be non-null when this is logged; ToGroups
        /// always assigns one.
        /// </summary>
        public override string ToString()
        {
            return "Group{Code:" + Code + "|Name:" + Name + "|GroupType:" + GroupType.ToString() + "} ";
        }
    }

    /// <summary>
    /// Type row from rm_usergrouptype (code, name, note) attached to each Group.
    /// </summary>
    public class GroupType
    {
	    private string nameField;
	    private string descriptionField;
	    private string codeField;
	    
	    public string Name
	    {
	        get
	        {
		        return this.nameField;
	        }
	        set
	        {
		        this.nameField = value;
	        }
	    }
	    
	    public string Description
	    {
	        get
	        {
		        return this.descriptionField;
	        }
	        set
	        {
		        this.descriptionField = value;
	        }
	    }
	    
	    public string Code
	    {
	        get
	        {
		        return this.codeField;
	        }
	        set
	        {
		        this.codeField = value;
	        }
	    }

        public override string ToString()
        {
            return "GroupType{Code:" + Code + "|Name:" + Name + "} ";
        }
    }
	
    /// <summary>
    /// A group of a non-ESS_TEAM type as built by ToRoles, with its type attached as RoleType.
    /// </summary>
    public class Role
    {
	    private string nameField;
	    private string descriptionField;
	    private UserDirectoryService.RoleType roleTypeField;
	    private string codeField;
	    
	    public string Name
	    {
	        get
	        {
		        return this.nameField;
	        }
	        set
	        {
		        this.nameField = value;
	        }
	    }
	    
	    public string Description
	    {
	        get
	        {
		        return this.descriptionField;
	        }
	        set
	        {
		        this.descriptionField = value;
	        }
	    }
	    
	    public UserDirectoryService.RoleType RoleType
	    {
	        get
	        {
		        return this.roleTypeField;
	        }
	        set
	        {
		        this.roleTypeField = value;
	        }
	    }
	    
	    public string Code
	    {
	        get
	        {
		        return this.codeField;
	        }
	        set
	        {
		        this.codeField = value;
	        }
	    }

        public override string ToString()
        {
            return "Role{Code:" + Code + "|Name:" + Name + "|Description:" + Description + "} ";
        }

    }

    public class RoleType
    {
	    private string nameField;
	    private string descriptionField;
	    private string codeField;
	
	    public string Name
	    {
	        get
	        {
		        return this.nameField;
	        }
	        set
	        {
		        this.nameField = value;
	        }
	    }
	    
	    public string Description
	    {
	        get
	        {
		        return this.descriptionField;
	        }
	        set
	        {
		        this.descriptionField = value;
	        }
	    }
	    
	    public string Code
	    {
	        get
	        {
		        return this.codeField;
	        }
	        set
	        {
		        this.codeField = value;
	        }
	    }
    }

    /// <summary>
    /// Cached logger, created on first use by Log.
    /// </summary>
    private Logger mLog;

    /// <summary>
    /// Read from AppSettings on every access; only the exact string "1" enables logging, so "true"
    /// or a missing key turns it off.
    /// </summary>
    protected bool mLogging
    {
        get { return System.Configuration.ConfigurationSettings.AppSettings["Logging"] == "1"; }
    }

    protected string mLogFilePath
    {
	    get { return System.Configuration.ConfigurationSettings.AppSettings["LogFilePath"]; }
    }

    /// <summary>
    /// Builds the Logger on first use from the settings at that moment and reuses it for this
    /// service instance, so later changes to Logging or LogFilePath do not reach an existing
    /// instance.
    /// </summary>
    protected Logger Log
    {
	    get
	    {
            if(mLog == null)
                mLog = new Logger(mLogFilePath, mLogging);
		    return mLog;
	    }
    }

    [WebMethod]
    public Status SearchUser(SearchMask[] Mask, int MaxCount, out User[] User)
    {
	    Log.Write(">> SearchUser(SearchMask[] Mask, int MaxCount,  out User[] User) / " + Log.ArrayToString(Mask) + "/ MaxCount{" + MaxCount.ToString() + "} ");
        
	    // Keeps User assigned for the exit log and for the caller when the call to DoSearchUser
	    // throws.
	    User = new User[0];

	    Status Result;
	    try
	    {
            // DoSearchUser catches its own exceptions and returns FATAL, so this catch only sees
            // failures outside that method.
            Result = DoSearchUser(Mask, MaxCount, out User);
	    }
	    catch(Exception E)
	    {
		    Result = GetStatus(StatusCode.FATAL, E.Message);
	    }

	    Log.Write(" < SearchUser return Status: " + Result.Code + " / " + Log.ArrayToString(User) + "} ");

	    return Result;
    }

    [WebMethod]
    public Status GetUser(int UserId, out User User)
    {
	    Log.Write(">> GetUser(int UserId, out User User) / UserId{" + UserId.ToString() + "} ");
        
	    User = new User();
	
	    Status Result;
	    try
	    {
            // Non-positive ids are rejected by throwing, which the catch below reports as FATAL,
            // not ERROR.
            if(UserId <= 0)
            {
	            throw new Exception("UserId musí být větší než nula");
            }

		    ParameterCollection Parms = new ParameterCollection(DB);
		    string Sql = "select u.* from rm_user u where iduser = @IDUSER";
		    
		    Parms.AddInt("IDUSER", UserId);
		    System.Data.DataTable dt = DB.GetDataTable(Sql, Parms);

		    // Only exactly one row counts as found; zero rows, or more than one, give ERROR with a
		    // not-found message and leave User as the empty preset.
		    if(dt.Rows.Count == 1)
		    {
			    User = ToUsers(dt)[0];
			    Result = GetStatus(StatusCode.OK);
		    }
		    else
		    {
			    Result = GetStatus(StatusCode.ERROR, "Uživatel nebyl nalezen");
		    }
	    }
	    catch(Exception E)
	    {
		    Result = GetStatus(StatusCode.FATAL, E.Message);
	    }

        // After a failed lookup the preset user logs as "User{Id:0|Name:} ".
        Log.Write(" < GetUser return Status: " + Result.ToString() + " / " + User.ToString() + "} ");
	    return Result;
    }

    [WebMethod]
    public Status GetUsers(int[] UserId, out User[] User)
    {
	    Log.Write(">> GetUsers(int[] UserId, out User[] User) / UserId{" + Log.ArrayToString(UserId) + "} ");
        
	    User = new User[0];

	    Status Result;
	    try
	    {
            List<User> LUsers = new List<User>();

	        for(int i = 0; i < UserId.Length; i++)
	        {
		        User AUser;
		        Status AStatus;

                // Reuses GetUser for each id, so every id runs its own query and writes its own
                // pair of log lines.
                AStatus = GetUser(UserId[i], out AUser);
                // Ids that are non-positive, unknown or FATAL are dropped silently; e.g. ids {5,
                // 0, 9} where 9 does not exist return only user 5 with status OK. Duplicate ids
                // give duplicate entries.
                if(AStatus.Code == StatusCode.OK)
                {
                    LUsers.Add(AUser);
                }
	        }

	        User = LUsers.ToArray();
	        // OK is returned even when no id matched; a null UserId array throws on Length and
	        // becomes FATAL.
	        Result = GetStatus(StatusCode.OK);
	    }
	    catch(Exception E)
	    {
		    Result = GetStatus(StatusCode.FATAL, E.Message);
	    }

	    Log.Write(" < GetUsers return Status: " + Result.ToString() + " / " + Log.ArrayToString(User) + "} ");
	    return Result;
    }

    [WebMethod]
    public Status GetUsersInGroups(string[] Group, out User[] User)
    {
	    Log.Write(">> GetUsersInGroups(string[] Group, out User[] User) / Group{" + Log.ArrayToString(Group) + "} ");
        
	    User = new User[0];
	
	    ParameterCollection Parms = new ParameterCollection(DB);
	    List<string> GroupParms = new List<string>();
	    if(Group != null)
	    {
		    // One named placeholder per group code keeps the codes out of the SQL text; e.g. {"A",
		    // "B"} yields "@GROUPX0, @GROUPX1" bound to A and B. With a null or empty Group the IN
		    // list is empty.
		    for(int i = 0; i < Group.Length; i++)
		    {
			    GroupParms.Add("@GROUPX" + i.ToString());
			    Parms.AddString("GROUPX" + i.ToString(), Group[i]);
		    }
	    }

        string sGroup = string.Join(", ", GroupParms.ToArray());

	    // DISTINCT over the user columns returns each user once, even when they belong to several
	    // of the listed groups.
	    string Sql = @"SELECT distinct(u.iduser), u.surname, u.firstname, u.email
							FROM rm_useringroup i
							JOIN rm_usergroup g ON g.idusergroup = i.idusergroup
							JOIN rm_user u ON u.iduser = i.iduser
							WHERE g.code IN (" + sGroup + @")
							AND SYSDATE BETWEEN i.validfrom AND i.validto";
	
	    Status Result;
	    try
	    {
		    System.Data.DataTable dt = DB.GetDataTable("UsersInGroups", Sql, Parms);
		    User = ToUsers(dt);
		    Result = GetStatus(StatusCode.OK);
	    }
	    catch(Exception E)
	    {
		    Result = GetStatus(StatusCode.FATAL, E.Message);
	    }

	    Log.Write(" < GetUsersInGroups return Status: " + Result.ToString() + " / " + Log.ArrayToString(User) + "} ");
	    return Result;
    }

    [WebMethod]
    public Status GetUsersInRole(string Role, out User[] User)
    {
	    Log.Write(">> GetUsersInRole(string Role, out User[] User) / Role{" + Role + "} ");
        
	    User = new User[0];

	    Status Result;
	    try
	    {
		    ParameterCollection Parms = new ParameterCollection(DB);
		    // Matches the group with code Role whose type is anything but ESS_TEAM. Without
		    // DISTINCT, a user with several current membership rows for that group appears once
		    // per row. ToUsers reads only iduser, surname, firstname and email from the wide
		    // select.
		    string Sql = "select *  from rm_user u, rm_useringroup ug, rm_usergroup g where u.iduser = ug.iduser and ug.idusergroup = g.idusergroup and sysdate between ug.validfrom and ug.validto and g.idusergrouptype <> (select idusergrouptype from rm_usergrouptype where code='ESS_TEAM') and g.code = @ROLE";
		    
		    Parms.AddString("ROLE", Role);
		    System.Data.DataTable dt = DB.GetDataTable(Sql, Parms);
		    User = ToUsers(dt);
		    Result = GetStatus(StatusCode.OK);
	    }
	    catch(Exception E)
	    {
		    Result = GetStatus(StatusCode.FATAL, E.Message);
	    }

	    Log.Write(" < GetUsersInRole return Status: " + Result.ToString() + " / " + Log.ArrayToString(User) + "} ");
	    return Result;
    }

    [WebMethod]
    public Status GetUsersInGroup(string Group, out User[] User)
    {
	    Log.Write(">> GetUsersInGroup(string Group, out User[] User) / Group{" + Group + "} ");
        
	    User = new User[0];

	    Status Result;
	    try
	    {
		    ParameterCollection Parms = new ParameterCollection(DB);
		    // Same as GetUsersInRole but restricted to groups of type ESS_TEAM, with the same
		    // duplicate-row behaviour.
		    string Sql = "select *  from rm_user u, rm_useringroup ug, rm_usergroup g where u.iduser = ug.iduser and ug.idusergroup = g.idusergroup and sysdate between ug.validfrom and ug.validto and g.idusergrouptype = (select idusergrouptype from rm_usergrouptype where code='ESS_TEAM') and g.code = @GROUPX";
		    
		    Parms.AddString("GROUPX", Group);
		    System.Data.DataTable dt = DB.GetDataTable(Sql, Parms);
		    User = ToUsers(dt);
		    Result = GetStatus(StatusCode.OK);
	    }
	    catch(Exception E)
	    {
		    Result = GetStatus(StatusCode.FATAL, E.Message);
	    }

	    Log.Write(" < GetUsersInGroup return Status: " + Result.ToString() + " / " + Log.ArrayToString(User) + "} ");
        return Result;
    }

    [WebMethod]
    public Status GetRolesForUser(int UserId, string[] RoleType, out Role[] Role)
    {
	    Log.Write(">> GetRolesForUser(int UserId, string[] RoleType, out Role[] Role) / UserId{" + UserId.ToString() + " / " + Log.ArrayToString(RoleType) + "} ");
	    Role = new Role[0];
	
	    Status Result;
	    try
	    {
		    ParameterCollection Parms = new ParameterCollection(DB);

		    // An empty string from ToSqlCondition means no type filter, and the extra condition
		    // below is then left out; Parms is passed by ref so the helper can add to it.
		    string sc = ToSqlCondition(RoleType, "RoleType", ref Parms);

		    // ESS_TEAM is excluded first, so a RoleType filter can only narrow among the other
		    // types. The type columns are aliased because ToRoles reads them as usergrouptypecode,
		    // usergrouptypename and usergrouptypenote next to g.code, g.name and g.note.
		    string Sql = "select g.*,  gt.code usergrouptypecode, gt.name usergrouptypename, gt.note usergrouptypenote " +
				    "from rm_user u, rm_useringroup ug, rm_usergroup g, rm_usergrouptype gt " +
				    "where u.iduser = ug.iduser and ug.idusergroup = g.idusergroup and sysdate between ug.validfrom and ug.validto " +
				    "and u.iduser = @USERID and g.idusergrouptype = gt.idusergrouptype " +
				    "and gt.code <> 'ESS_TEAM'" +
				    (sc == "" ? "" : " and gt.code " + sc);

		    Parms.AddInt("USERID", UserId);
		    System.Data.DataTable dt = DB.GetDataTable(Sql, Parms);
		    Role = ToRoles(dt);
		    Result = GetStatus(StatusCode.OK);
	    }
	    catch(Exception E)
	    {
		    Result = GetStatus(StatusCode.FATAL, E.Message);
	    }

	    Log.Write(" < GetRolesForUser return Status: " + Result.ToString() + " / " + Log.ArrayToString(Role) + "} ");
	    return Result;
    }

    [WebMethod]
    public Status GetGroupsForUser(int UserId, string[] GroupType, out Group[] Group)
    {
	    Log.Write(">> GetGroupsForUser(int UserId, string[] GroupType, out Group[] Group) / UserId{" + UserId.ToString() + " / " + Log.ArrayToString(GroupType) + "} ");
	    Group = new Group[0];

	    Status Result;
	    try
	    {
		    ParameterCollection Parms = new ParameterCollection(DB);
		    string sc = ToSqlCondition(GroupType, "GroupType", ref Parms);

		    // Requiring gt.code = 'ESS_TEAM' means a GroupType filter can only narrow within that
		    // one type. The aliases supply the groupcode, groupname, groupnote and type columns
		    // ToGroups reads; ToGroups reads none of the u.* columns.
		    string Sql = "select u.*,  g.code groupcode, g.name groupname, g.note groupnote, gt.code usergrouptypecode, gt.name usergrouptypename, gt.note usergrouptypenote " +
				    "from rm_user u, rm_useringroup ug, rm_usergroup g, rm_usergrouptype gt " +
				    "where u.iduser = ug.iduser and ug.idusergroup = g.idusergroup and sysdate between ug.validfrom and ug.validto " +
				    "and u.iduser = @USERID and g.idusergrouptype = gt.idusergrouptype " +
				    "and gt.code = 'ESS_TEAM'" +
				    (sc == "" ? "" : " and gt.code " + sc);
		    Parms.AddInt("USERID", UserId);
		    System.Data.DataTable dt = DB.GetDataTable(Sql, Parms);
		    Group = ToGroups(dt);
		    Result = GetStatus(StatusCode.OK);
	    }
	    catch(Exception E)
	    {
		    Result = GetStatus(StatusCode.FATAL, E.Message);
	    }

	    Log.Write(" < GetGroupsForUser return Status: " + Result.ToString() + " / " + Log.ArrayToString(Group) + "} ");
	    return Result;
    }

    [WebMethod]
    public Status GetUsersInSameGroup(int UserId, string[] GroupType, out User[] User)
    {
	    Log.Write(">> GetUsersInSameGroup(int UserId, string[] GroupType, out User[] User) / UserId{" + UserId.ToString() + " / " + Log.ArrayToString(GroupType) + "} ");
	    User = new User[0];

	    Status Result;
	    try
	    {
		    ParameterCollection Parms = new ParameterCollection(DB);

		    // Returns each other user once (IN, not a join) who has a current membership in any
		    // ESS_TEAM group in which UserId also has a current membership. The user passed in is
		    // excluded by the <> condition. Only the caller's groups are restricted to ESS_TEAM;
		    // the other user's membership row just has to be current.
		    string Sql = "select u.* " +
					    "from rm_user u " +
					    "where u.iduser <> @USERID and u.iduser in " +
					    "(select ug1.iduser " +
					    "from rm_useringroup ug1 " +
					    "where sysdate between ug1.validfrom and ug1.validto " +
					    "and ug1.idusergroup in " +
					    "(select g2.idusergroup " +
					    "from rm_useringroup ug2, rm_usergroup g2 " +
					    "where ug2.iduser = @USERID " +
					    "and ug2.idusergroup = g2.idusergroup " +
					    "and sysdate between ug2.validfrom and ug2.validto " +
					    "and g2.idusergrouptype = (select idusergrouptype from rm_usergrouptype where code='ESS_TEAM') " +
					    ") " +
					    ")";
		
		    Parms.AddInt("USERID", UserId);
		    System.Data.DataTable dt = DB.GetDataTable(Sql, Parms);
		    User = ToUsers(dt);
		    Result = GetStatus(StatusCode.OK);
	    }
	    catch(Exception E)
	    {
		    Result = GetStatus(StatusCode.FATAL, E.Message);
	    }

	    Log.Write(" < GetUsersInSameGroup return Status: " + Result.ToString() + " / " + Log.ArrayToString(User) + "} ");
	    return Result;
    }

    [WebMethod]
    public Status AreUsersInSameGroup(int FirstUserId, int SecondUserId, string[] GroupType, out bool ResultX)
    {
	    Log.Write(">> AreUsersInSameGroup(int FirstUserId, int SecondUserId, string[] GroupType, out bool ResultX) / FirstUserId{" + FirstUserId.ToString() + " / SecondUserId{" + SecondUserId.ToString() + " / " + Log.ArrayToString(GroupType) + "} ");
	    ResultX = false;

	    Status Result;
	    try
	    {
		    ParameterCollection Parms = new ParameterCollection(DB);

		    // Counts current memberships in groups that are current ESS_TEAM groups of both users.
		    // rownum = 1 keeps at most one row before counting, so the count is 0 or 1. Passing
		    // the same id twice gives true whenever that user has any current ESS_TEAM membership.
		    string Sql = "select count(*) " +
					    "from rm_useringroup ug1 " +
					    "where sysdate between ug1.validfrom and ug1.validto " +
					    "and  ug1.idusergroup in " +
					    "(select g2.idusergroup " +
					    "from rm_useringroup ug2, rm_usergroup g2 " +
					    "where ug2.iduser = @FIRSTUSERID " +
					    "and ug2.idusergroup = g2.idusergroup " +
					    "and sysdate between ug2.validfrom and ug2.validto " +
					    "and g2.idusergrouptype = (select idusergrouptype from rm_usergrouptype where code='ESS_TEAM') " +
					    ") " +
					    "and  ug1.idusergroup in " +
					    "(select g2.idusergroup " +
					    "from rm_useringroup ug2, rm_usergroup g2 " +
					    "where ug2.iduser = @SECONDUSERID " +
					    "and ug2.idusergroup = g2.idusergroup " +
					    "and sysdate between ug2.validfrom and ug2.validto " +
					    "and g2.idusergrouptype = (select idusergrouptype from rm_usergrouptype where code='ESS_TEAM') " +
					    ") " +
					    "and rownum = 1";
		
		    Parms.AddInt("FIRSTUSERID", FirstUserId);
		    Parms.AddInt("SECONDUSERID", SecondUserId);
		    // Any positive count means at least one shared team.
		    ResultX = DB.GetLongResult(Sql, Parms) > 0;
		    Result = GetStatus(StatusCode.OK);
	    }
	    catch(Exception E)
	    {
		    Result = GetStatus(StatusCode.FATAL, E.Message);
	    }

	    Log.Write(" < AreUsersInSameGroup return Status: " + Result.ToString() + " / ResultX{" + ResultX.ToString() + "} ");
	    return Result;
    }

    /// <summary>
    /// Builds a dynamic query from the search masks, with every criterion joined by AND.
    /// </summary>
    private Status DoSearchUser(SearchMask[] Mask, int MaxCount, out User[] User)
    {
	    User = new User[0];

	    try
	    {
		    ParameterCollection Parms = new ParameterCollection(DB);
		    // "1 =1" lets each criterion be appended uniformly as " and ...". With no masks, the
		    // query selects all users, subject only to GetSqlMaxCount.
		    string Sql = "select u.* from rm_user u where 1 =1 ";

		    // A null Mask throws here and is returned as FATAL by this method's own catch.
		    foreach(SearchMask sm in Mask)
		    {
			    // Mask codes are matched case-insensitively.
			    switch(sm.Code.ToUpper())
			    {
				    case "ID":
					    // Exact id match; the value is bound as an upper-cased string.
					    Sql = Sql + " and u.iduser = @" + sm.Code;
					    Parms.AddString(sm.Code, sm.Value.ToUpper());

					    break;

				    case "AUTHNAME":
					    // Case-insensitive substring match: both the column and the value are
					    // upper-cased and the value is wrapped in %, so Code "AUTHNAME" with Value
					    // "smi" matches the authname "XSMITH".
					    Sql = Sql + " and upper(u.authname) like '%'||@" + sm.Code.ToUpper() + "||'%'";
					    Parms.AddString(sm.Code, sm.Value.ToUpper());

					    break;

				    case "EMAIL":
					    Sql = Sql + " and upper(u.email) like '%'||@" + sm.Code.ToUpper() + "||'%'";
					    Parms.AddString(sm.Code, sm.Value.ToUpper());

					    break;

				    default:
					    // Any other code aborts the whole search, and the caller gets FATAL with a
					    // message naming the code.
					    throw new Exception(string.Format("Atribut {0} není podporován", sm.Code));
			    }
		    }

		    //spojeni SQL v zadanem maxPoctu
		    Sql = GetSqlMaxCount(Sql, MaxCount);

		    System.Data.DataTable dt = DB.GetDataTable(Sql, Parms);
		    User = ToUsers(dt);

		    return GetStatus(StatusCode.OK);
	    }
	    catch(Exception E)
	    {
		    return GetStatus(StatusCode.FATAL, E.Message);
	    }
    }

    /// <summary>
    /// Requires iduser, surname, firstname and email columns. The name is the surname, a space and
    /// the first name, trimmed, so a DBNull first name (which renders as "") gives just "Smith". A
    /// DBNull email becomes "", while Convert.ToInt32 on a DBNull iduser throws
    /// InvalidCastException.
    /// </summary>
    private User[] ToUsers(System.Data.DataTable dt)
    {
	    List<User> Result = new List<User>();

	    foreach(System.Data.DataRow dr in dt.Rows)
	    {
		    User AUser = new User();
		
		    AUser.Id = Convert.ToInt32(dr["iduser"]);

		    string Name = dr["surname"] + " " + dr["firstname"];
		    AUser.Name = Name.Trim();

		    AUser.Email = dr["email"].ToString();

		    Result.Add(AUser);
	    }

	    return Result.ToArray();
    }

    /// <summary>
    /// Builds one Group per row, each with its own GroupType instance taken from the aliased type
    /// columns; DBNull values become "".
    /// </summary>
    private Group[] ToGroups(System.Data.DataTable dt)
    {
	    List<Group> Result = new List<Group>();

	    foreach(System.Data.DataRow dr in dt.Rows)
	    {
		    Group AGroup = new Group();
		
		    AGroup.Code = dr["groupcode"].ToString();
		    AGroup.Name = dr["groupname"].ToString();
		    AGroup.Description = dr["groupnote"].ToString();

		    GroupType AGroupType = new GroupType();
		
		    AGroupType.Code = dr["usergrouptypecode"].ToString();
		    AGroupType.Name = dr["usergrouptypename"].ToString();
		    AGroupType.Description = dr["usergrouptypenote"].ToString();

		    AGroup.GroupType = AGroupType;

		    Result.Add(AGroup);
	    }

	    return Result.ToArray();
    }

    /// <summary>
    /// Builds one Role per row from the group's code, name and note plus the aliased type columns,
    /// with the same DBNull-to-"" handling.
    /// </summary>
    private Role[] ToRoles(System.Data.DataTable dt)
    {
	    List<Role> Result = new List<Role>();

	    foreach(System.Data.DataRow dr in dt.Rows)
	    {
		    Role ARole = new Role();
		
		    ARole.Code = dr["code"].ToString();
		    ARole.Name = dr["name"].ToString();
		    ARole.Description = dr["note"].ToString();

		    RoleType ARoleType = new RoleType();
		
		    ARoleType.Code = dr["usergrouptypecode"].ToString();
		    ARoleType.Name = dr["usergrouptypename"].ToString();
		    ARoleType.Description = dr["usergrouptypenote"].ToString();

		    ARole.RoleType = ARoleType;

		    Result.Add(ARole);
	    }

	    return Result.ToArray();
    }

}
}
