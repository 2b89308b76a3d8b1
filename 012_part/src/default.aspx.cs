/*
 * Code-behind page class extending AddPage; its load handler does nothing.
 */
using System;

public partial class Main : AddPage{
    protected void Page_Load(object sender, EventArgs e)
    {

    }
    
}
