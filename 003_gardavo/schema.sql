-- 003 站点数据库(SQL Server 版),由 run.sh 在数据库文件不存在时创建:表与 001 相同,另有在线访客表和存储过程
.read 001_gardavo/schema.sql
create table online(ip varchar(50), lasttime datetime);
-- 存储过程:SQL Server 替代程序(stubs/SqlClient.cs)按名称执行 body,"select @out=..." 给输出参数赋值
create table sys_procedures(name varchar(50) primary key, body text);
insert into sys_procedures values('softlist',
 'select @text=sort from sorts where id=@id;
  select id,type_name from type_sort where from_sortid=@id order by id');
insert into sys_procedures values('set_sortpage',
 'select @allcount=count(*) from soft where from_sortid=@fromid and addtime<=getdate();
  select id,soft_names,from_type,addtime,softsize,soft_garde from soft where from_sortid=@fromid and addtime<=getdate()
   order by addtime desc limit @pagecount offset @pageindex*@pagecount');
insert into sys_procedures values('sortlist',
 'select @id=a.from_sortid,@text2=a.type_name,@id1=b.id,@text1=b.sort from type_sort a,sorts b where a.from_sortid=b.id and a.id=@sortid;
  select id,type_name from type_sort where from_sortid=@id order by id');
insert into sys_procedures values('set_softpage',
 'select @allcount=count(*) from soft where typeid=@typeid and from_sortid=@fromid and addtime<=getdate();
  select id,soft_names,addtime,softsize,soft_garde from soft where typeid=@typeid and from_sortid=@fromid and addtime<=getdate()
   order by addtime desc limit @pagecount offset @pageindex*@pagecount');
insert into sys_procedures values('select_stat',
 'select @allsoft=count(*),@alldown=sum(downcount) from soft;
  select @new_soft=count(*) from soft where date(addtime)=date(getdate());
  select @all_article=count(*),@all_seecount=sum(look_count) from article;
  select @new_article=count(*) from article where date(addtime)=date(getdate());
  select @online=count(*) from online');
insert into sys_procedures values('left_index',
 'select top 10 a.id,a.soft_names,a.downcount,b.sort from soft a,sorts b where a.from_sortid=b.id order by a.downcount desc;
  select top 10 a.id,a.soft_names,a.downcount,b.sort from soft a,sorts b where a.iscmd=1 and a.from_sortid=b.id order by a.downcount desc');
insert into sys_procedures values('delete_msg',
 'delete from revert where fromid=@delid;
  delete from article where id=@delid');
