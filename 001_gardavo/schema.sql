-- 001 站点数据库(Access 版),由 run.sh 在数据库文件不存在时创建
create table sorts(id integer primary key autoincrement, sort varchar(50), typeid int, typename varchar(20), listid int, state int);
create table type_sort(id integer primary key autoincrement, type_name varchar(50), from_sortid int, soft_count int default 0);
create table soft(id integer primary key autoincrement, soft_names varchar(100), from_sortid int, from_type varchar(50), typeid int,
  addtime datetime, downcount int default 0, softsize varchar(50), soft_garde varchar(50), system_set varchar(255), show_addr varchar(255),
  languages varchar(50), framer varchar(50), soft_mode varchar(50), pwd_word varchar(50), outcome varchar(50), soft_introduce memo,
  iscmd bit default 0, errormsg varchar(255) default '');
create table down_addr(id integer primary key autoincrement, down_text varchar(50), dwon_addr varchar(255), from_softid int);
create table article(id integer primary key autoincrement, article_name varchar(100), article_body memo, from_sortid int, addtime datetime,
  difficulty varchar(50), look_count int default 0, iscmd bit default 0, lastip varchar(50));
create table revert(id integer primary key autoincrement, fromid int, retime datetime, ip varchar(50), rebody memo);
create table userdata(id integer primary key autoincrement, admin_name varchar(50), admin_pwd varchar(50), errorcount int default 0);
create table lockip(id integer primary key autoincrement, ip varchar(50));
-- 管理员 admin,密码 admin(大写 MD5)
insert into userdata(admin_name,admin_pwd,errorcount) values('admin','21232F297A57A5A743894A0E4A801FC3',0);
