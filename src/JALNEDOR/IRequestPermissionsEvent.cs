/*
 * Receives a permission request's outcome, each method given a list of permissions.
 */
using System.Collections.Generic;

namespace JALNEDOR
{
	public interface IRequestPermissionsEvent
	{
		void Success(List<Permission> permissions);

		void Failure(List<Permission> permissions);
	}
}
