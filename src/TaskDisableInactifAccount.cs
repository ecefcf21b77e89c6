/*
 * Batch task that disables project members who have been inactive for a configured number of days.
 * Execute resolves the project from the PortalProjectId app setting, falling back to project 1,
 * then DisableAccounts selects matching members with SQL. Each selected member gets the current
 * date stamped in an extended property and is then disabled. The log passed in is returned after a
 * sub-repository entry is added.
 */
using Business;
using Business.Batch;
using kernel;
using System;
using System.Data;
using System.Linq;
using System.Text;

namespace BusinessClient
{
    public static class TaskDisableInactifAccount
    {
        public static Business.Batch.BatchLog Execute(BatchLog log, int OrgnisationId = 0)
        {
            log.AddSubRepositoryLog("TaskDisableInactifAccount");

            // A missing or non-numeric setting leaves ProjectId at 0, which the check below turns
            // into 1.
            int.TryParse(System.Configuration.ConfigurationManager.AppSettings["PortalProjectId"]?.ToString(), out int ProjectId);
            int CountDaysToDisable = kernel.CfgVar.COUNT_INACTIF_DAYS_TODISABLE_ACCOUNT;

            if (ProjectId == 0)
                ProjectId = 1;

            Entities.EntityProject project = BusinessProject.Get(ProjectId);
            Entities.EntityConsumer consumer = BusinessConsumer.Get(1, "", "");

            DisableAccounts(project, consumer, CountDaysToDisable, OrgnisationId);

            return log;
        }

        static void DisableAccounts(Entities.EntityProject project, Entities.EntityConsumer consumer, int countDaysToDisable, int OrganisationId = 0)
        {
            StringBuilder stb = new StringBuilder("SELECT pm.pm_id");
            stb.Append(" from ProjectMember pm inner join Member m on pm.member_id=m.member_id");
            stb.Append(" left join PMemberOrganisation pmo on pm.pm_id = pmo.pm_id");
            stb.Append(string.Format(" WHERE ISNULL(pm.disabled,0)=0 and pm.project_id={0}", project.ProjectId));
            // All three date tests use the same cutoff, today minus countDaysToDisable; a null
            // lastconn or ddate counts as old. For example, with 90, a member created and last
            // connected 100 days ago, with no ddate, is selected.
            stb.Append(string.Format(" AND pm.cdate <dbo.DatetimeToDate(DATEADD(DAY,-{0},GETDATE()),'d')", countDaysToDisable));
            stb.Append(string.Format(" AND (lastconn is null OR m.lastconn < dbo.DatetimeToDate(DATEADD(DAY,-{0},GETDATE()),'d'))", countDaysToDisable));
            stb.Append(string.Format(" AND (pm.ddate  is null OR pm.ddate < dbo.DatetimeToDate(DATEADD(DAY,-{0},GETDATE()),'d'))", countDaysToDisable));

            // With an organisation id, only members linked through PMemberOrganisation to a child
            // organisation of it are kept.
            if (OrganisationId > 0)
            {
                stb.Append(string.Format("AND pmo.org_id in ( SELECT  org_id FROM Organisation where parent_org ={0}) ", OrganisationId));
            }

            var dbres = Business.BusinessCommon.ExecuteDataSet(stb.ToString());

            // A null dataset leaves values null, and the method then returns without changing
            // anything.
            var values = dbres?.Tables[0].AsEnumerable().Select(x => x.Field<int>("pm_id"));

            Console.WriteLine(stb);

            if (values == null)
                return;

            foreach (var val in values)
            {
                Console.WriteLine(val);
                // The disable date is recorded before DisableOrEnable is called with true.
                BusinessProjectMember.SetExtProp("SYS_DisabledNotActiveDate", System.DateTime.Now.ToString(), val);
                BusinessProjectMember.DisableOrEnable(true, val, kernel.Enums.ProjectKind.Admin);
            }

        }
    }
}
