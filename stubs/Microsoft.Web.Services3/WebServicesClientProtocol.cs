// Part of the stand-in for WSE 3.0 (Microsoft.Web.Services3), which no registry serves: a SOAP
// client that puts the username token into a WS-Security header of each request when its policy
// asks for it.
using System;
using System.IO;
using System.Net;
using System.Web.Services.Protocols;
using System.Xml;

using Microsoft.Web.Services3.Design;
using Microsoft.Web.Services3.Security.Tokens;

namespace Microsoft.Web.Services3
{
	public class WebServicesClientProtocol : SoapHttpClientProtocol
	{
		protected const string WsseNamespace = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
		protected const string PasswordTextType = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-username-token-profile-1.0#PasswordText";

		protected UsernameToken mToken;
		protected Policy mPolicy;

		public void SetClientCredential<T>(T aToken)
		{
			mToken = aToken as UsernameToken;
		}

		public void SetPolicy(Policy aPolicy)
		{
			mPolicy = aPolicy;
		}

		/// <summary>
		/// Mono's client writes the envelope into the request stream that this request hands out,
		/// so the request is wrapped and the header is added before the envelope is sent.
		/// </summary>
		protected override WebRequest GetWebRequest(Uri aUri)
		{
			WebRequest request = base.GetWebRequest(aUri);

			if ((mToken != null) && (mPolicy != null) && mPolicy.Assertions.Exists(a => a is UsernameOverTransportAssertion))
			{
				return new SecuredRequest(request, mToken);
			}

			return request;
		}

		protected class SecuredRequest : WebRequest
		{
			protected WebRequest mRequest;
			protected UsernameToken mToken;
			protected MemoryStream mEnvelope = new MemoryStream();

			public SecuredRequest(WebRequest aRequest, UsernameToken aToken)
			{
				mRequest = aRequest;
				mToken = aToken;
			}

			public override string Method
			{
				get { return mRequest.Method; }
				set { mRequest.Method = value; }
			}

			public override WebHeaderCollection Headers
			{
				get { return mRequest.Headers; }
				set { mRequest.Headers = value; }
			}

			public override string ContentType
			{
				get { return mRequest.ContentType; }
				set { mRequest.ContentType = value; }
			}

			public override Uri RequestUri
			{
				get { return mRequest.RequestUri; }
			}

			public override Stream GetRequestStream()
			{
				return mEnvelope;
			}

			public override WebResponse GetResponse()
			{
				XmlDocument doc = new XmlDocument();
				doc.Load(new MemoryStream(mEnvelope.ToArray()));

				XmlElement envelope = doc.DocumentElement;
				XmlElement header = (XmlElement)envelope.GetElementsByTagName("Header", envelope.NamespaceURI)[0];
				if (header == null)
				{
					header = doc.CreateElement(envelope.Prefix, "Header", envelope.NamespaceURI);
					envelope.PrependChild(header);
				}

				XmlElement security = AddElement(header, "Security", null);
				XmlElement token = AddElement(security, "UsernameToken", null);
				AddElement(token, "Username", mToken.Username);
				AddElement(token, "Password", mToken.Password).SetAttribute("Type", PasswordTextType);

				using (Stream s = mRequest.GetRequestStream())
				{
					doc.Save(s);
				}

				return mRequest.GetResponse();
			}

			protected XmlElement AddElement(XmlElement aParent, string aName, string aText)
			{
				XmlElement e = aParent.OwnerDocument.CreateElement("wsse", aName, WsseNamespace);
				if (aText != null)
				{
					e.InnerText = aText;
				}
				aParent.AppendChild(e);
				return e;
			}
		}
	}
}
