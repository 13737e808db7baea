using System;
using Welririx.Core;
using Welririx.Core.Users;
using Xunit;

namespace Welririx.CRM.Tests
{
	public class PersistenceTests : IClassFixture<FreshDatabase>
	{
		readonly User m_User = new User("admin");

		ServiceRequest NewRequest()
		{
			ServiceRequest request = new ServiceRequest { CurrentUser = m_User };
			request.Priority.Code = "2";
			request.Responsibility.Code = "WATER";
			request.Address.AddressKey = 2;
			request.InitiatedDateTime = new DateTime(2026, 3, 4, 10, 30, 0);
			return request;
		}

		[Fact]
		public void ServiceRequestRoundTrip()
		{
			ServiceRequest request = NewRequest();
			Assert.True(request.Add().IsSuccess);
			Assert.True(request.ServiceRequestNumber > 0);

			ServiceRequest loaded = new ServiceRequest { CurrentUser = m_User, ServiceRequestNumber = request.ServiceRequestNumber };
			Result result = loaded.LoadByKey();
			Assert.True(result.IsSuccess && !result.IsNoDataFound);
			Assert.Equal("WATER", loaded.Responsibility.Code);
			Assert.Equal("Main Street", ((Welririx.Property.Address)loaded.Address).StreetName);
			Assert.Equal(new DateTime(2026, 3, 4, 10, 30, 0), loaded.InitiatedDateTime);
			Assert.False(loaded.IsResolved);

			loaded.IsResolved = true;
			Assert.True(loaded.Update().IsSuccess);
			ServiceRequest updated = new ServiceRequest { CurrentUser = m_User, ServiceRequestNumber = request.ServiceRequestNumber };
			updated.LoadByKey();
			Assert.True(updated.IsResolved);

			Assert.True(updated.Delete().IsSuccess);
			Assert.True(new ServiceRequest { CurrentUser = m_User, ServiceRequestNumber = request.ServiceRequestNumber }.LoadByKey().IsNoDataFound);
		}

		[Fact]
		public void RollbackLeavesNothingSaved()
		{
			ServiceRequest request = NewRequest();
			Assert.True(request.BeginTransaction("AddRequest").IsSuccess);
			Assert.True(request.Add().IsSuccess);
			Assert.True(request.RollBackTransaction("AddRequest").IsSuccess);

			Assert.True(new ServiceRequest { CurrentUser = m_User, ServiceRequestNumber = request.ServiceRequestNumber }.LoadByKey().IsNoDataFound);
		}
	}
}
