/*
 * Holds a database's name, version, source server, user and status, checks names and converts raw
 * status values.
 */
using System;
using System.Linq;

namespace VelreRo
{
	class DbInfo
	{
		public string Name;
		public string Version;
		public string SrcServer;
		public string SrcUserId;
		public DbStatus Status;

		public void ValidateName()
		{
			ValidateName(Name);
		}
		public static void ValidateName(string name)
		{
			if (name == "") throw new Exception("Nenurodytas bylos pavadinimas.");
			if (name.ToUpper() == "X") throw new Exception("Nurodytas bylos pavadinimas yra \"X\".");
			if (!char.IsLetter(name.ToCharArray()[0])) throw new Exception("Nurodyto bylos pavadinimo pirmas simbolis nėra raidė.");
			// Only letters, digits and underscores may appear: "Sales_2" passes, "Sales-2" fails
			// here and "2Sales" fails the first-letter check above.
			if (name.ToCharArray().Count(x => !(char.IsLetterOrDigit(x) || x.ToString() == "_")) != 0)
				throw new Exception("Nurodytame bylos pavadinime yra neleidžiamų simbolių.");
		}
		public static DbStatus Object2DbStatus(object v)
		{
			if (v == null || v == DBNull.Value) return DbStatus.Undefined;
			// Stored values are shifted up by one, e.g. 0 becomes enum value 1; a non-numeric
			// value makes int.Parse throw.
			return (DbStatus)(int.Parse(v.ToString()) + 1);
		}
	}
}
