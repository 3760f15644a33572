/*
 * Checks the user directory service against the UserData fixture. It holds four users, two team
 * groups of type ESS_TEAM and one ADMIN group of type ROLE, plus memberships with a validity
 * range, one of which has already ended. The tests show that lookups by group, role or team count
 * only memberships that are still valid. Roles are the ROLE-type groups, and GetGroupsForUser
 * returns only the team group. Ids the service cannot find are left out rather than reported.
 */
using System.Linq;
using velroNix;
using Xunit;

public class UserData
{
    /// <summary>
    /// Each rm_useringroup row holds user id, group id, valid from and valid to. Users 1 and 2 are
    /// in TEAM_A, user 3 is in TEAM_B, and users 1 and 3 are in ADMIN.
    /// </summary>
    public UserData()
    {
        Database.Execute(
            "insert into rm_usergrouptype values (1, 'ESS_TEAM', 'Tým', null), (2, 'ROLE', 'Role', null)",
            "insert into rm_usergroup values (1, 1, 'TEAM_A', 'Tým A', null), (2, 1, 'TEAM_B', 'Tým B', null), (3, 2, 'ADMIN', 'Správce', 'správa')",
            "insert into rm_user values (1, 'jnovak', 'Novák', 'Jan', 'jan.novak@example.cz'), (2, 'psvoboda', 'Svoboda', 'Petr', 'petr.svoboda@example.cz'), (3, 'edvorak', 'Dvořák', 'Eva', 'eva.dvorak@example.cz'), (4, 'kmala', 'Malá', 'Klára', 'klara.mala@example.cz')",
            // user 4 has left TEAM_A
            "insert into rm_useringroup values (1, 1, '2000-01-01', '2999-01-01'), (2, 1, '2000-01-01', '2999-01-01'), (3, 2, '2000-01-01', '2999-01-01'), (4, 1, '2000-01-01', '2020-01-01'), (1, 3, '2000-01-01', '2999-01-01'), (3, 3, '2000-01-01', '2999-01-01')");
    }
}

public class UserDirectoryServiceTests : IClassFixture<UserData>
{
    private readonly UserDirectoryService service = new UserDirectoryService();

    /// <summary>
    /// Sorts the ids so that assertions do not depend on the order in which the service returns
    /// users.
    /// </summary>
    private static int[] Ids(UserDirectoryService.User[] users)
    {
        return users.Select(u => u.Id).OrderBy(id => id).ToArray();
    }

    [Fact]
    public void SearchUserMatchesAllMasks()
    {
        UserDirectoryService.User[] users;
        // AuthName NOV finds jnovak despite the difference in case, and Email example matches all
        // four users. Since both masks must hold, only user 1 remains. Name comes back as surname
        // then first name.
        BaseService.SearchMask[] masks = { new BaseService.SearchMask { Code = "AuthName", Value = "NOV" }, new BaseService.SearchMask { Code = "Email", Value = "example" } };
        Assert.Equal(BaseService.StatusCode.OK, service.SearchUser(masks, 10, out users).Code);
        UserDirectoryService.User user = Assert.Single(users);
        Assert.Equal("Novák Jan", user.Name);
        Assert.Equal("jan.novak@example.cz", user.Email);
    }

    [Fact]
    public void GetUsersLeavesOutUnknownIds()
    {
        UserDirectoryService.User user;
        Assert.Equal(BaseService.StatusCode.OK, service.GetUser(2, out user).Code);
        Assert.Equal("Svoboda Petr", user.Name);

        UserDirectoryService.User[] users;
        // Id 99 has no user and is dropped without an error. User 4 is still returned, because
        // group membership plays no part in this lookup.
        Assert.Equal(BaseService.StatusCode.OK, service.GetUsers(new[] { 1, 99, 4 }, out users).Code);
        Assert.Equal(new[] { 1, 4 }, Ids(users));
    }

    [Fact]
    public void MembersCountOnlyValidMemberships()
    {
        UserDirectoryService.User[] users;
        // TEAM_A gives users 1 and 2, since user 4's membership has ended, and ADMIN gives users 1
        // and 3. User 1 belongs to both but appears once.
        service.GetUsersInGroups(new[] { "TEAM_A", "ADMIN" }, out users);
        Assert.Equal(new[] { 1, 2, 3 }, Ids(users));
        service.GetUsersInGroup("TEAM_A", out users);
        Assert.Equal(new[] { 1, 2 }, Ids(users));
        service.GetUsersInRole("ADMIN", out users);
        Assert.Equal(new[] { 1, 3 }, Ids(users));
        // TEAM_A is of type ESS_TEAM, not ROLE, so asking for it as a role gives an empty array.
        service.GetUsersInRole("TEAM_A", out users);
        Assert.Empty(users);
    }

    [Fact]
    public void RolesAndGroupsOfUserFollowTypeFilter()
    {
        UserDirectoryService.Role[] roles;
        // With no type filter, user 1's only role is ADMIN. A filter naming ROLE keeps it, and a
        // filter naming only unknown types gives none.
        Assert.Equal(BaseService.StatusCode.OK, service.GetRolesForUser(1, null, out roles).Code);
        Assert.Equal("ADMIN", Assert.Single(roles).Code);
        service.GetRolesForUser(1, new[] { "ROLE" }, out roles);
        Assert.Single(roles);
        service.GetRolesForUser(1, new[] { "OTHER", "ANOTHER" }, out roles);
        Assert.Empty(roles);

        UserDirectoryService.Group[] groups;
        // User 1's only group is TEAM_A, returned with its type attached. ADMIN is a role and is
        // not listed among the groups.
        Assert.Equal(BaseService.StatusCode.OK, service.GetGroupsForUser(1, null, out groups).Code);
        Assert.Equal("TEAM_A", Assert.Single(groups).Code);
        Assert.Equal("ESS_TEAM", groups[0].GroupType.Code);
    }

    [Fact]
    public void TeamMatesShareAValidTeamMembership()
    {
        UserDirectoryService.User[] users;
        // User 1's only team mate is user 2. User 4's shared TEAM_A membership has ended, and user
        // 3 shares only ADMIN, which is a role. User 1 is not listed as its own team mate.
        Assert.Equal(BaseService.StatusCode.OK, service.GetUsersInSameGroup(1, null, out users).Code);
        Assert.Equal(new[] { 2 }, Ids(users));

        bool same;
        Assert.Equal(BaseService.StatusCode.OK, service.AreUsersInSameGroup(1, 2, null, out same).Code);
        Assert.True(same);
        service.AreUsersInSameGroup(1, 4, null, out same);
        Assert.False(same);
        service.AreUsersInSameGroup(1, 3, null, out same);
        Assert.False(same);
    }

    [Fact]
    public void WrongInputIsFatal()
    {
        UserDirectoryService.User[] users;
        // An unsupported mask code and a user id of zero both give FATAL, with a message naming
        // the problem.
        BaseService.Status status = service.SearchUser(new[] { new BaseService.SearchMask { Code = "Phone", Value = "1" } }, 0, out users);
        Assert.Equal(BaseService.StatusCode.FATAL, status.Code);
        Assert.Equal("Atribut Phone není podporován", status.Message[0].Value);

        UserDirectoryService.User user;
        status = service.GetUser(0, out user);
        Assert.Equal(BaseService.StatusCode.FATAL, status.Code);
        Assert.Equal("UserId musí být větší než nula", status.Message[0].Value);
    }
}
