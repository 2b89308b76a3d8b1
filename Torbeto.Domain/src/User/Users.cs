/*
 * A user record with names, an active flag and a Role; its UserRole property looks the role up in
 * one static table shared by every instance. The table holds six entries, each giving a role a
 * description text and an Order. Order runs from 0 for Parter through ExecutiveAuditor,
 * SeniorAuditorAssistant and JuniorAuditorAssistant to 4 for IndipendentControlier and 5 for
 * NotWorkingWithFile. This differs from the order the entries are written in, so any ranking
 * should sort by Order rather than rely on the table's order.
 */
using System.Collections.Generic;
using Torbeto.Domain.Users;

namespace Torbeto.Domain.User
{
    /// <summary>
    /// UserRole is read from the table on every access, so a Role value that is not one of the six
    /// keys throws KeyNotFoundException there, not when Role is set. Every user with the same role
    /// receives the same UserRole object, and its fields are public and writable. Changing
    /// Description or Order on one therefore changes it for all users for the rest of the process.
    /// FllName is a separately stored property and is not built from FrsName and LstName.
    /// </summary>
    public class Users
    {
        /// <summary>
        /// Rolės
        /// </summary>
        private static Dictionary<RoleType, UserRole> _DicRoles = new Dictionary<RoleType, UserRole>
                                                                  {
                                                                      {
                                                                          RoleType.IndipendentControlier,
                                                                          new UserRole
                                                                          {
                                                                              Description =
                                                                                  "Nepriklausomas kontrolierius",
                                                                              Type = RoleType.IndipendentControlier,
                                                                              Order = 4
                                                                          }
                                                                      },

                                                                      {
                                                                          RoleType.Parter,
                                                                          new UserRole
                                                                          {
                                                                              Description =
                                                                                  "Partneris",
                                                                              Type = RoleType.Parter,
                                                                              Order = 0
                                                                          }
                                                                      },

                                                                      {
                                                                          RoleType.ExecutiveAuditor,
                                                                          new UserRole
                                                                          {
                                                                              Description =
                                                                                  "Vykdantysis auditorius",
                                                                              Type = RoleType.ExecutiveAuditor,
                                                                              Order = 1
                                                                          }
                                                                      },
                                                                      {
                                                                          RoleType.SeniorAuditorAssistant,
                                                                          new UserRole
                                                                          {
                                                                              Description =
                                                                                  "Vyresnysis auditoriaus padėjėjas",
                                                                              Type = RoleType.SeniorAuditorAssistant,
                                                                              Order = 2
                                                                          }
                                                                      },

                                                                      {
                                                                          RoleType.JuniorAuditorAssistant,
                                                                          new UserRole
                                                                          {
                                                                              Description =
                                                                                  "Jaunesnysis auditoriaus padėjėjas",
                                                                              Type = RoleType.JuniorAuditorAssistant,
                                                                              Order = 3
                                                                          }
                                                                      },

                                                                      {
                                                                          RoleType.NotWorkingWithFile,
                                                                          new UserRole
                                                                          {
                                                                              Description =
                                                                                  "(su byla nebedirba)",
                                                                              Type = RoleType.NotWorkingWithFile,
                                                                              Order = 5
                                                                          }
                                                                      },

                                                                  };

        /// <summary>
        /// Naudotojo rolė
        /// </summary>
        public UserRole UserRole => _DicRoles[Role];

        /// <summary>
        /// Naudotojo ID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Vardas
        /// </summary>
        public string FrsName { get; set; }

        /// <summary>
        /// Pavardė
        /// </summary>
        public string LstName { get; set; }

        /// <summary>
        /// Pilnas vardas
        /// </summary>
        public string FllName { get; set; }

        /// <summary>
        /// Naudotojo rolė
        /// </summary>
        public RoleType Role { get; set; }

        /// <summary>
        /// Naudotojo aktyvumas
        /// </summary>
        public bool IsActive { get; set; }
    }
}
