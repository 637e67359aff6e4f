/*
 * Lists errors and writes them to a text file: the title, the current local time, then each
 * error's text and exceptions after a blank line.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Dravidor.Cooperative.Business
{
	[Serializable]
	public class Errors : List<Error>
	{
		public void SaveAs(string title, string fileName)
		{

			using (StreamWriter sw = File.CreateText(fileName))
			{
				sw.WriteLine(title);
				sw.WriteLine(DateTime.Now.ToString());
				sw.WriteLine();

				foreach (Error error in this)
				{
					sw.WriteLine();
					sw.WriteLine(error.ToString());
				}
			}
		}
	}
}
