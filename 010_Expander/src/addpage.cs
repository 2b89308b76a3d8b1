using LantaVio;
using LantaVio.Extensions;
using LantaVio.Mvc.WidgetHelper;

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
