/*
 * Static data access over the "TimeTrack" connection string. Each call opens its own connection,
 * runs one parameterised statement and closes it, so calls share no state and need no order. Reads
 * return DataTables or, for contracts, DTOs. Writes bind ids as strings and return nothing.
 * Catalogue and employee queries sort by name, and contracts sort by start date.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Linq;
using time.track.logic.Dtos;

namespace TimeTrackLogic.Logic
{
    public static class DbMethods
    {
        // Opens the "TimeTrack" connection with the provider that Web.config names and binds the
        // values as @p0, @p1, ...
        private static DbCommand CreateCommand(string sql, object[] values)
        {
            var settings = ConfigurationManager.ConnectionStrings["TimeTrack"];
            var connection = DbProviderFactories.GetFactory(settings.ProviderName).CreateConnection();
            connection.ConnectionString = settings.ConnectionString;
            // Opened here and handed out through command.Connection; callers must dispose it
            // themselves, because disposing the command alone does not close it.
            connection.Open();
            var command = connection.CreateCommand();
            command.CommandText = sql;
            for (var i = 0; i < values.Length; i++)
            {
                var parameter = command.CreateParameter();
                // Placeholders are positional: values[0] binds to @p0 and so on, so the SQL may
                // use them in any order, as UpdateEmployeeContractDto does with @p0 in its WHERE.
                parameter.ParameterName = "@p" + i;
                parameter.Value = values[i];
                command.Parameters.Add(parameter);
            }
            return command;
        }

        internal static void Execute(string sql, params object[] values)
        {
            using (var command = CreateCommand(sql, values))
            using (command.Connection)
            {
                command.ExecuteNonQuery();
            }
        }

        private static DataTable Query(string sql, params object[] values)
        {
            using (var command = CreateCommand(sql, values))
            using (command.Connection)
            using (var reader = command.ExecuteReader())
            {
                var table = new DataTable();
                // Load reads every row before the usings close the reader and then the connection,
                // so the returned table stays usable after the connection is gone.
                table.Load(reader);
                return table;
            }
        }

        public static EmployeeAggregateDto GetEmployeeAggregate(string idEmployee)
        {
            // Ids come back as text and are parsed with Guid.Parse, while dates are cast directly;
            // an employee with no contracts gives an empty list, not null.
            var contracts = Query("SELECT idEmployeeContract, idContract, startDate, endDate, updatedAt FROM EmployeeContract WHERE idEmployee = @p0 ORDER BY startDate", idEmployee);
            return new EmployeeAggregateDto
            {
                EmployeeContractList = contracts.Rows.Cast<DataRow>().Select(row => new EmployeeContractDto
                {
                    IdEmployeeContract = Guid.Parse(row["idEmployeeContract"].ToString()),
                    IdContract = Guid.Parse(row["idContract"].ToString()),
                    StartDate = (DateTime)row["startDate"],
                    EndDate = (DateTime)row["endDate"],
                    UpdatedAt = (DateTime)row["updatedAt"]
                }).ToList()
            };
        }

        public static void UpdateEmployeeContractDto(EmployeeContractDto dto)
        {
            // Rewrites every column of the matched row; an id that matches no row changes nothing
            // and raises no error.
            Execute("UPDATE EmployeeContract SET idContract = @p1, startDate = @p2, endDate = @p3, updatedAt = @p4 WHERE idEmployeeContract = @p0",
                dto.IdEmployeeContract.ToString(), dto.IdContract.ToString(), dto.StartDate, dto.EndDate, dto.UpdatedAt);
        }

        public static void DeleteEmployeeContractDto(Guid idEmployeeContract)
        {
            Execute("DELETE FROM EmployeeContract WHERE idEmployeeContract = @p0", idEmployeeContract.ToString());
        }

        public static DataTable GetContracts()
        {
            return Query("SELECT idContract, name FROM Contract ORDER BY name");
        }

        public static DataTable GetSkills()
        {
            return Query("SELECT idSkill, name FROM Skill ORDER BY name");
        }

        public static DataTable GetOperationalSkills()
        {
            return Query("SELECT idOperationalSkill, name FROM OperationalSkill ORDER BY name");
        }

        public static DataTable GetEmployeeSkills(string idEmployee)
        {
            return Query("SELECT es.idEmployeeSkill, s.name, es.dateEnd FROM EmployeeSkill es JOIN Skill s ON s.idSkill = es.idSkill WHERE es.idEmployee = @p0 ORDER BY s.name", idEmployee);
        }

        public static void addEmployeeSkill(string idEmployee, string idSkill, DateTime dateEnd)
        {
            // Each call inserts a new row with a fresh id, even for a skill the employee already
            // holds.
            Execute("INSERT INTO EmployeeSkill (idEmployeeSkill, idEmployee, idSkill, dateEnd) VALUES (@p0, @p1, @p2, @p3)", Guid.NewGuid().ToString(), idEmployee, idSkill, dateEnd);
        }

        public static void updateEmployeeSkills(string idEmployeeSkill, string idEmployee, string idSkill, DateTime dateEnd)
        {
            // Matching on idEmployee as well means an id belonging to another employee's row
            // changes nothing.
            Execute("UPDATE EmployeeSkill SET idSkill = @p2, dateEnd = @p3 WHERE idEmployeeSkill = @p0 AND idEmployee = @p1", idEmployeeSkill, idEmployee, idSkill, dateEnd);
        }

        public static void DelEmployeeSkill(string idEmployeeSkill)
        {
            // Deletes by row id alone, whichever employee owns the row.
            Execute("DELETE FROM EmployeeSkill WHERE idEmployeeSkill = @p0", idEmployeeSkill);
        }

        public static DataTable GetEmployeeOperationalSkills(string idEmployee)
        {
            return Query("SELECT eo.idEmployeeOperationalSkill, o.name, eo.dateEnd FROM EmployeeOperationalSkill eo JOIN OperationalSkill o ON o.idOperationalSkill = eo.idOperationalSkill WHERE eo.idEmployee = @p0 ORDER BY o.name", idEmployee);
        }

        public static void addEmployeeOperationalSkill(string idEmployee, string idOperationalSkill, DateTime dateEnd)
        {
            // Like every id in this class, the ids here are bound as text.
            Execute("INSERT INTO EmployeeOperationalSkill (idEmployeeOperationalSkill, idEmployee, idOperationalSkill, dateEnd) VALUES (@p0, @p1, @p2, @p3)", Guid.NewGuid().ToString(), idEmployee, idOperationalSkill, dateEnd);
        }

        public static void updateEmployeeOperationalSkills(string idEmployeeOperationalSkill, string idEmployee, string idOperationalSkill, DateTime dateEnd)
        {
            // Same shape as updateEmployeeSkills: @p0 and @p1 pick the row, and @p2 and @p3 are
            // its new values.
            Execute("UPDATE EmployeeOperationalSkill SET idOperationalSkill = @p2, dateEnd = @p3 WHERE idEmployeeOperationalSkill = @p0 AND idEmployee = @p1", idEmployeeOperationalSkill, idEmployee, idOperationalSkill, dateEnd);
        }

        public static void DelEmployeeOperationalSkill(string idEmployeeOperationalSkill)
        {
            Execute("DELETE FROM EmployeeOperationalSkill WHERE idEmployeeOperationalSkill = @p0", idEmployeeOperationalSkill);
        }
    }
}
