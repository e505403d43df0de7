// Part of the stand-in for WSE 3.0 (Microsoft.Web.Services3), which no registry serves: a policy
// is a list of assertions; UsernameOverTransportAssertion asks for the username token header.
using System.Collections.Generic;

namespace Microsoft.Web.Services3.Design
{
	public abstract class PolicyAssertion
	{
	}

	public class UsernameOverTransportAssertion : PolicyAssertion
	{
	}

	public class Policy
	{
		public List<PolicyAssertion> Assertions { get; private set; }

		public Policy()
		{
			Assertions = new List<PolicyAssertion>();
		}
	}
}
