// Stand-in for the platform's entities (namespace Entities).
using System;
using System.Collections.Generic;
using System.Linq;
using Business;
using kernel.Enums;

namespace Entities
{
	public class ClassExtProp
	{
		public string Key { get; set; }
		public string Value { get; set; }
	}

	public class EntityProject
	{
		public int ProjectId { get; set; }
		public ProjectKind Kind { get; set; }
		public string Domain { get; set; }
	}

	public class EntityMember
	{
		public int MemberId { get; set; }
		public string FirstName { get; set; }
		public string LastName { get; set; }
		public string Email { get; set; }
		public string ExternalId { get; set; }
		public string ApiConsumerExtId { get; set; }
		public string RevertedFullName { get { return LastName + " " + FirstName; } }
	}

	public class EntityPMember
	{
		public int PMemberId { get; set; }
		public int ProjectId { get; set; }
		public int MemberId { get; set; }
		public string Culture { get; set; }
		public bool IsDisabled { get; set; }
		public bool HasRights { get; set; }
		public List<ClassExtProp> ExtendedProperties { get; set; } = new List<ClassExtProp>();
		public EntityMember Member { get { return BusinessMember.Get(MemberId); } }
		public string FirstName { get { return Member?.FirstName; } }
		public string LastName { get { return Member?.LastName; } }
		public string Email { get { return Member?.Email; } }
		public List<EntityOrganization> Organizations
		{
			get { return PlatformData.Memberships.Where(x => x.Key == PMemberId).Select(x => BusinessOrganization.Get(x.Value)).ToList(); }
		}
	}

	public class EntityOrganization
	{
		public int OrganizationId { get; set; }
		public string ExtId { get; set; }
		public int ProjectId { get; set; }
		public int ParentId { get; set; }
		public List<ClassExtProp> ExtendedProperties { get; set; } = new List<ClassExtProp>();
	}

	public class EntityTag
	{
		public int TagId { get; set; }
		public int ProjectId { get; set; }
		public string ExtId { get; set; }
		public string Type { get; set; }
		public List<ClassExtProp> ExtendedProperties { get; set; } = new List<ClassExtProp>();
	}

	public class EntityIdea
	{
		public int IdeaId { get; set; }
		public int ProjectId { get; set; }
		public string Title { get; set; }
		public string Url { get; set; }
		public EntityTag Modality { get; set; }
		public int ThemeId { get; set; }
		public bool IsSpoc { get; set; }
		public List<ClassExtProp> ExtendedProperties { get; set; } = new List<ClassExtProp>();
	}

	public class EntityEvent
	{
		public int MessageId { get; set; }
		public int? ParentId { get; set; }
		public string EventType { get; set; }
		public int IdeaId { get; set; }
		public bool RedirectsRegistration { get; set; }
		public Func<int, EntityIdea> GetResource { get; set; } = Services.ServicesEvent.GetLinkedIdea;
		public EntityIdea Resource { get { return GetResource(MessageId); } }
	}

	public class EntityMessage
	{
		public string Status { get; set; }
		public int? AssignerId { get; set; }
	}

	public class EntityEventRegistration : EntityMessage
	{
		public int MessageId { get; set; }
		public int PMemberId { get; set; }
	}

	public class EntityEmail
	{
		public int ProjectId { get; set; }
		public string Code { get; set; }
		public string Subject { get; set; }
		public string Body { get; set; }
	}

	public class EntityEmailAsynchrone
	{
		public string To { get; set; }
		public string Subject { get; set; }
		public string Body { get; set; }
		public string Parameters { get; set; }
		public string Culture { get; set; }
		public string DefaultSplit { get; set; }
		public Dictionary<string, string> Attachments { get; set; }
		public int ProjectId { get; set; }
	}

	public class EntityEmailEvent
	{
		public EntityEvent Event { get; set; }
		public EntityPMember ProjectMember { get; set; }
		public string Language { get; set; }
		public int AssignerId { get; set; }
		public string EmailEventType { get; set; }
	}

	public class EntityConsumer
	{
		public int ConsumerId { get; set; }
		public string AppName { get; set; }
	}

	public class EntityExtPropDef
	{
		public int ExtPropDefId { get; set; }
		public int ProjectId { get; set; }
		public string Key { get; set; }
		public List<EntityExtPropDefValue> Values { get; set; } = new List<EntityExtPropDefValue>();
	}

	public class EntityExtPropDefValue
	{
		public int ValueId { get; set; }
		public string Value { get; set; }
		public Dictionary<string, string> Translations { get; set; } = new Dictionary<string, string>();
	}
}
