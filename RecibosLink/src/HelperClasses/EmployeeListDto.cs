/*
 * Wraps the Items list of employees that a search answer carries.
 */
using System.Collections.Generic;

namespace RecibosLink.HelperClasses
{
    public class EmployeeListDto
    {
        public IEnumerable<EmployeeDto> Items { get; set; }
    }
}
