/*
 * A TorbetoPage whose services prefix is "../", one folder up.
 */
using LantaVio;

public class AddPage : TorbetoPage
{
	public AddPage() : base()
	{
	}

	protected override string ServicesPrefix()
	{
		return "../";
	}
}
