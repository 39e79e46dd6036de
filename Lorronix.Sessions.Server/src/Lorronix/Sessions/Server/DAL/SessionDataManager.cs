/*
 * Maps sessions between the API model and the database, where a session row is linked to an
 * application row and any number of scene rows by the session's numeric Id. Create writes the
 * session row first, then its application and scenes, then points the session at its default
 * scene. Reads gather the three tables back into one model. Update replaces a session by deleting
 * it and calling Create. Single lookups use the string SessionId, while bulk deletes use numeric
 * Ids.
 */
using Microsoft.EntityFrameworkCore;
using Lorronix.Sessions.Persistence;
using Lorronix.Sessions.Server.Model;
using Application = Lorronix.Sessions.Persistence.Model.Application;

namespace Lorronix.Sessions.Server.DAL;

internal sealed class SessionDataManager(SessionsDbContext dbContext) : ISessionDataManager
{
	public async Task<IEnumerable<Model.Session>> GetAll(string organizationId)
	{
		return await ReadSessions(organizationId);
	}

	/// <summary>
	/// A missing SessionId gives a failed result rather than an exception. A found row is completed
	/// with its application and scenes by the async ReadSession.
	/// </summary>
	public async Task<FluentResults.Result<Model.Session>> Get(string id)
	{
		var dbSession = await dbContext.Sessions.FirstOrDefaultAsync(s => s.SessionId.Equals(id));
		return dbSession is not null ? FluentResults.Result.Ok(await ReadSession(dbSession)) : FluentResults.Result.Fail(string.Empty);
	}

	public async Task<FluentResults.Result<Model.Session>> Create(Model.Session session)
	{
		// One transaction (or the caller's) for all the saves below, so a failed create stores
		// nothing.
		await using var transaction = dbContext.Database.CurrentTransaction is null ? await dbContext.Database.BeginTransactionAsync() : null;
		var sessionEntry = await dbContext.Sessions.AddAsync(new global::Lorronix.Sessions.Persistence.Model.Session
		{
			SessionId = session.SessionId,
			Date = session.Date,
			LastActivity = session.Date,
			Description = session.Description,
			OrganizationId = session.OrganizationId,
			UserId = session.UserId,
			NetworkingHostUrl = session.NetworkingHostUrl,
			NetworkingServerId = session.NetworkingServerId,
			MaxConnections = session.MaxConnections,
			Region = session.Region,
			Version = session.Version
		});
		// The session row is saved first so that the application and scene rows below can
		// reference its Id.
		await dbContext.SaveChangesAsync();

		await dbContext.Applications.AddAsync(new global::Lorronix.Sessions.Persistence.Model.Application
		{
			SessionId = sessionEntry.Entity.Id,
			Identifier = session.Application?.Identifier,
			Name = session.Application?.Name,
			Version = session.Application?.Version
		});

		// A null or empty scene list skips this block, so the application row is then stored by
		// the final save.
		if (session.Scenes?.Count > 0)
		{
			foreach (var scene in session.Scenes)
			{
				await dbContext.Scenes.AddAsync(new global::Lorronix.Sessions.Persistence.Model.Scene
				{
					SessionId = sessionEntry.Entity.Id,
					Identifier = scene.Identifier,
					FileName = scene.FileName,
					Name = scene.Name,
					Version = scene.Version
				});
			}
			await dbContext.SaveChangesAsync();

			// The scenes are read back to get their stored Ids. DefaultSceneIndex picks one of
			// them: with three scenes and index 1, DefaultSceneId becomes the second row's Id.
			// Callers must set DefaultSceneIndex whenever they pass scenes, since Value on a null
			// index throws.
			var dbScenes = await dbContext.Scenes.Where(s => s.SessionId == sessionEntry.Entity.Id).ToArrayAsync();
			sessionEntry.Entity.DefaultSceneId = dbScenes[session.DefaultSceneIndex!.Value].Id;
		}

		// Stores the application row and any DefaultSceneId change.
		await dbContext.SaveChangesAsync();
		// The commit happens only when this call opened the transaction. A caller's transaction,
		// as in Update, is committed by that caller.
		if (transaction is not null)
		{
			await transaction.CommitAsync();
		}

		// The caller's model object is updated in place with the new Id and returned.
		session.Id = sessionEntry.Entity.Id;

		return session;
	}

	public async Task<FluentResults.Result<Model.Session>> Update(string id, Model.Session session)
	{
		// Throws when no session has this identifier. The old row is removed and a fresh one
		// created, so the stored Id changes on every update. Both run in one transaction, so a failed
		// create keeps the old row.
		await using var transaction = await dbContext.Database.BeginTransactionAsync();
		var existSession = await dbContext.Sessions.FirstAsync(s => s.SessionId.Equals(id));
		dbContext.Sessions.Remove(existSession);
		await dbContext.SaveChangesAsync();

		var result = await Create(session);
		await transaction.CommitAsync();
		return result;
	}

	/// <summary>
	/// Ids with no matching row are ignored, and the result is Ok in every case that does not
	/// throw.
	/// </summary>
	public async Task<FluentResults.ResultBase> DeleteAll(IEnumerable<int> ids)
	{
		var dbSessions = await dbContext.Sessions.Where(s => ids.Contains(s.Id)).ToArrayAsync();
		dbContext.Sessions.RemoveRange(dbSessions);
		await dbContext.SaveChangesAsync();

		return FluentResults.Result.Ok();
	}

	/// <summary>
	/// Deleting an unknown SessionId is a no-op that still returns Ok.
	/// </summary>
	public async Task<FluentResults.ResultBase> Delete(string id)
	{
		try
		{
			var dbSession = await dbContext.Sessions.FirstOrDefaultAsync(s => s.SessionId.Equals(id));
			if (dbSession is not null)
			{
				dbContext.Sessions.Remove(dbSession);
			}

			await dbContext.SaveChangesAsync();
		}
		catch (DbUpdateConcurrencyException ex)
		{
			foreach (var entry in ex.Entries)
			{
				// A concurrency error on a row being deleted means the row is already gone, so the
				// entry is reset to Unchanged and the delete counts as done. Any other entry state
				// rethrows.
				if (entry.State == EntityState.Deleted)
				{
					entry.State = EntityState.Unchanged;
				}
				else
				{
					throw;
				}
			}
		}

		return FluentResults.Result.Ok();
	}

	/// <summary>
	/// Loads an organisation's sessions newest first, using three queries in total. Applications
	/// and scenes are then matched to their session in memory. First throws if a session has no
	/// application row.
	/// </summary>
	private async Task<IEnumerable<Model.Session>> ReadSessions(string organizationId)
	{
		var sessions = new List<Model.Session>();
		var dbSessions = await dbContext.Sessions.Where(e => e.OrganizationId == organizationId).OrderByDescending(e => e.Date).ToArrayAsync();
		var organizationSessionIds = dbSessions.Select(s => s.Id).ToList();
		var dbApplications = await dbContext.Applications.Where(a => organizationSessionIds.Contains(a.SessionId)).ToArrayAsync();
		var dbScenes = await dbContext.Scenes.Where(s => organizationSessionIds.Contains(s.SessionId)).ToArrayAsync();

		foreach (var dbSession in dbSessions)
		{
			var dbApplication = dbApplications.First(a => a.SessionId == dbSession.Id);
			var dbSessionScenes = dbScenes.Where(a => a.SessionId == dbSession.Id).ToArray();
			var session = ReadSession(dbSession, dbApplication, dbSessionScenes);
			sessions.Add(session);
		}

		return sessions;
	}

	private async Task<Model.Session> ReadSession(global::Lorronix.Sessions.Persistence.Model.Session dbSession)
	{
		var dbApplication = await dbContext.Applications.FirstAsync(a => a.SessionId == dbSession.Id);
		var dbScenes = await dbContext.Scenes.Where(a => a.SessionId == dbSession.Id).ToArrayAsync();
		return ReadSession(dbSession, dbApplication, dbScenes);
	}

	/// <summary>
	/// Turns rows into the API model. An empty scene array maps to null Scenes. Otherwise
	/// DefaultSceneId is converted back to a list index by matching the default row's Identifier:
	/// if the default scene has identifier "b" in the list [a, b, c], DefaultSceneIndex is 1.
	/// </summary>
	private static Model.Session ReadSession(global::Lorronix.Sessions.Persistence.Model.Session dbSession, global::Lorronix.Sessions.Persistence.Model.Application dbApplication, global::Lorronix.Sessions.Persistence.Model.Scene[] dbScenes)
	{
		var session = new Model.Session
		{
			Id = dbSession.Id,
			SessionId = dbSession.SessionId,
			Date = dbSession.Date,
			Description = dbSession.Description,
			OrganizationId = dbSession.OrganizationId,
			UserId = dbSession.UserId,
			NetworkingHostUrl = dbSession.NetworkingHostUrl,
			NetworkingServerId = dbSession.NetworkingServerId,
			MaxConnections = dbSession.MaxConnections,
			Region = dbSession.Region,
			Version = dbSession.Version,
			Application = new Model.Application
			{
				Identifier = dbApplication.Identifier,
				Name = dbApplication.Name,
				Version = dbApplication.Version,
			},
			Scenes = dbScenes.Length == 0 ? null : dbScenes.Select(s => new Scene
			{
				Identifier = s.Identifier,
				FileName = s.FileName,
				Name = s.Name,
				Version = s.Version
			}).ToList()!
		};

		if (session.Scenes is not null)
		{
			var defaultDbScene = dbScenes.First(s => s.Id == dbSession.DefaultSceneId!);
			var defaultScene = session.Scenes.First(s => s.Identifier.Equals(defaultDbScene.Identifier, StringComparison.Ordinal));
			session.DefaultSceneIndex = session.Scenes.IndexOf(defaultScene);
		}

		return session;
	}
}
