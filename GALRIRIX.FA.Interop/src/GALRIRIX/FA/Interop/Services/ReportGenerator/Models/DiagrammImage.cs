/*
 * Carries an image's data string, its name, width and height.
 */
using System;

namespace GALRIRIX.FA.Interop.Services.ReportGenerator.Models {
	public class DiagrammImage {
		public String Data { get; set; }
		public String Name { get; set; }
		public int Width { get; set; }
		public int Height { get; set; }
	}
}
