/*
 * Plain shapes for account replies. ChangePasswordModel and RegisterResponseModel have the same
 * fields: the common result fields plus a BasedAt record. LoginResponseModel adds profile fields
 * to the token reply, and UserDetailsModel holds those profile fields alone.
 */
using System;

#pragma warning disable 1591

namespace SYDALIXShared.Models
{
    /// <summary>
    /// Id, Type and Name of the BasedAt entry in a reply.
    /// </summary>
    public class BasedAtModel
	{
		public int Id { get; set; }
		public string Type { get; set; }
		public string Name { get; set; }
	}

	public class ChangePasswordModel : ResponseModel
	{
		public BasedAtModel BasedAt { get; set; }
	}

	public class LoginResponseModel: AccessTokenResponseModel
	{
		public string UserName { get; set; }
		public string Status { get; set; }
		public string LicenceLevel { get; set; }
		public string DefaultLanguage { get; set; }
		public string TimezoneOffset { get; set; }
		public string EntropyVersion { get; set; }
		public string EntropyInstanceName { get; set; }
	}

	public class RegisterResponseModel : ResponseModel
	{
		public BasedAtModel BasedAt { get; set; }
	}

	public class UserDetailsModel
	{
		public string UserName { get; set; }
		public string Status { get; set; }
		public string LicenceLevel { get; set; }
		public string DefaultLanguage { get; set; }
		public string TimezoneOffset { get; set; }
		public string EntropyVersion { get; set; }
		public string EntropyInstanceName { get; set; }
	}
}
