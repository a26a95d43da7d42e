/*
 * Keeps a map's posts in a list indexed by post id, sized from the XML node count set through xml
 * and filled by addPost. Each add builds the post from a clone of its XML node and then refreshes
 * every post against the user's current level and post block level.
 */
using System.Collections.Generic;
using System.Xml;
using Engine;
using utils;
using Models;


namespace mapLib
{
	public class Posts : IPosts
	{
		private readonly PostFactory _postFactory;
		private readonly ILog _log;
		private readonly IMUser _user;

		private List<Post> _posts;

		private int _xmlPostCount;

		public Posts(PostFactory postFactory, ILog log, IMUser user)
		{
			_postFactory = postFactory;
			_log = log;
			_user = user;
		}

		private XmlNode _xml;
		public XmlNode xml
		{
			get { return _xml;}
			set 
			{
				_xml = value;
				// Setting xml must happen before addPost, because the list size comes from this
				// count.
				_xmlPostCount = xml.ChildNodes.Count;
			}
		}

		public int length {get { return _posts != null ? _posts.Count : 0; }}
		public int xmlPostCount { get { return _xmlPostCount; } }

		public Post activePost
		{ get { return _posts != null ? _posts.Find(x => x != null && x.isActived) : null; }}

		public Post GetPost(int postId)
		{
			return _posts.Find (p => {
				return p != null && p.Id == postId;
			});
		}

		public void addPost(int postId, int mapId)
		{
			if (_posts == null)
			{
				_posts = new List<Post> ();
				for (int i = 0; i < _xmlPostCount; i++)
				{
					_posts.Add(null);
				}
			}

			Post p = _postFactory.Create(postId, getPostXml(postId));
			// Ids at or above the XML post count throw here, since the list has only that many
			// slots.
			_posts[postId] = p; 

			updatePosts(_user.level);
		}

		public XmlNode getPostXml(int post)
		{
			if (post >= xmlPostCount)
			{
				return null;
			}


			return XmlDataAdapter.findChild (xml, x => {
				return x.attrAsInt ("id") == post;
			}).Clone();
		}

		public void updatePosts(int userLevel)
		{
			int length = this.length;
			for(int i = 0; i < length; i++)
			{
				var post = _posts[i];
				if (post != null)
				{
					_posts[i].update(xmlPostCount, userLevel, this._user.postBlockLevel);
				}
			}
		}
	}
}
