/*
 * Carries a geometry error message, passed straight to Exception.
 */
using System;
using App.Core;

namespace App.Core {
	internal class GeometryException: Exception {
        public GeometryException(string msg):base(msg) {
		}
	}
}
