/*
 * Plain data carriers: an employee's contract rows as DbMethods reads and writes them, and the
 * signed-in user that the page base class builds from configuration values.
 */
using System;
using System.Collections.Generic;

namespace time.track.logic.Dtos
{
    public class EmployeeAggregateDto
    {
        public List<EmployeeContractDto> EmployeeContractList { get; set; }
    }

    public class EmployeeContractDto
    {
        public Guid IdEmployeeContract { get; set; }
        public Guid IdContract { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public DateTime UpdatedAt { get; set; }
    }

    public class EmployeeDetailsDto
    {
        public UserDto User { get; set; }
    }

    public class UserDto
    {
        public Guid IdUsers { get; set; }
        public string Username { get; set; }
    }
}
